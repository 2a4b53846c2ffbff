/*
 * Saves and restores a scene object's name, ID, active flag, local transform and identifiable
 * parent as one ProtoGameObject message, along with the data of its SaveableScript components.
 * Serialize builds the message through GetProtoGameObject and SetAdditionalScriptData, and
 * Deserialize applies it through LoadProtoGameObject and LoadAdditionalScriptData. The parent is
 * stored as an ID only, and GameWorldState reattaches it after all objects are loaded.
 * DynamicMapObject passes its own derived message to GetProtoGameObject to reuse this filling.
 */
using System.IO;
using UnityEngine;

namespace QuateVia.ZalnenorTools.serialization
{
    [DisallowMultipleComponent]
    public class SaveableMapObject : IdentifiableMapObject
    {
        private const byte VERSION = 1;

        public int parentSceneObjectID { get; set; }

        public override MapObjectType mapObjectType
        {
            get { return MapObjectType.Saveable; }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Serialize the state of this object into a byte array
        /// </summary>
        public virtual byte[] Serialize()
        {
            var data = GetProtoGameObject();
            return ProtoSerializer.SerializeProtoObject(data);
        }

        /// <summary>
        /// Takes a byte array and de-serializes it into the state of this object
        /// </summary>
        public void Deserialize(byte[] bytes)
        {
            var state = ProtoSerializer.DeserializeProtoObject<QuateVia.Protobuf.GameObject.ProtoGameObject>(bytes);
            LoadProtoGameObject(state);
        }



        /// <summary>
        /// Fills the given message, or a new one, so a subclass can pass a derived message and have
        /// the common fields written into it.
        /// </summary>
        protected virtual Protobuf.GameObject.ProtoGameObject GetProtoGameObject(Protobuf.GameObject.ProtoGameObject data = null)
        {
            if (data == null)
            {
                data = new Protobuf.GameObject.ProtoGameObject();
            }
            data.name = name;
            data.objectSceneID = this.sceneObjectID;
            data.isActive = gameObject.activeSelf;
            data.position = ProtoConversion.Vec3ToProto(transform.localPosition);
            data.rotation = ProtoConversion.QuaternionToProto(transform.localRotation);
            data.scale = ProtoConversion.Vec3ToProto(transform.localScale);

            // 0 is stored when there is no parent or the parent has no IdentifiableMapObject,
            // which the loader reads as no parent.
            int parentObjID = 0;
            if (transform.parent != null)
            {
                var parentIDObj = transform.parent.GetComponent<IdentifiableMapObject>();
                if (parentIDObj != null)
                {
                    parentObjID = parentIDObj.sceneObjectID;
                }
            }
            data.parentGameObjectSceneID = parentObjID;

            SetAdditionalScriptData(data);

            return data;
        }

        private void SetAdditionalScriptData(Protobuf.GameObject.ProtoGameObject data)
        {
            var scripts = GetComponents<SaveableScript>();
            MemoryStream ms;
            using (ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                // Each entry is the script's full type name as a length-prefixed string, then an
                // int32 byte count and the bytes; LoadAdditionalScriptData reads the same layout.
                for (int i = 0; i < scripts.Length; i++)
                {
                    var script = scripts[i];
                    var bytes = script.SerializeBytes();
                    bw.Write(script.GetType().ToString());
                    bw.Write(bytes.Length);
                    bw.Write(bytes);
                }
            }
            // With no scripts the field is left as it was, which is null for a fresh message.
            if (scripts.Length > 0)
            {
                data.additionalDataBytes = ms.ToArray();
            }
        }

        protected virtual void LoadProtoGameObject(Protobuf.GameObject.ProtoGameObject data)
        {
            this.name = data.name;
            this.sceneObjectID = data.objectSceneID;
            gameObject.SetActive(data.isActive);
            // Local values are restored; GameWorldState later reparents with worldPositionStays
            // false, so they stay local to the saved parent.
            transform.localPosition = ProtoConversion.ProtoToVec3(data.position);
            transform.localRotation = ProtoConversion.ProtoToQuaternion(data.rotation);
            transform.localScale = ProtoConversion.ProtoToVec3(data.scale);
            this.parentSceneObjectID = data.parentGameObjectSceneID;

            LoadAdditionalScriptData(data.additionalDataBytes);
        }

        private void LoadAdditionalScriptData(byte[] bytes)
        {
            if (bytes == null || bytes.Length <= 0)
            {
                return;
            }

            var scripts = GetComponents<SaveableScript>();
            using (var ms = new MemoryStream(bytes, 0, bytes.Length))
            using (var br = new BinaryReader(ms))
            {
                while (ms.Position < ms.Length)
                {
                    string name = br.ReadString();
                    int dataSize = br.ReadInt32();
                    // The payload is read before matching, so an unmatched entry is skipped and
                    // the next entry still starts at the right position.
                    var binData = br.ReadBytes(dataSize);
                    bool succeeded = false;
                    // Each entry goes to the first component whose type name matches; when several
                    // components share a type, later ones receive nothing.
                    for (int i = 0; i < scripts.Length && !succeeded; i++)
                    {
                        var script = scripts[i];
                        if (name == script.GetType().ToString())
                        {
                            script.DeserializeBytes(binData);
                            succeeded = true;
                        }
                    }
                    if (!succeeded && Game.IsDebugBuild)
                    {
                        Debug.LogWarning("Could not find script " + name);
                    }
                }
            }
        }
    }
}


/// <summary>
/// Base for components that store extra per-object data; each byte array from SerializeBytes is
/// handed back unchanged to DeserializeBytes on load, so the two must be inverses.
/// </summary>
public abstract class SaveableScript : MonoBehaviour
{
    public abstract byte[] SerializeBytes();

    public abstract void DeserializeBytes(byte[] bytes);
}
