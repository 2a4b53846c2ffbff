/*
 * Saves and rebuilds objects spawned at runtime from a Resources prefab. Serialize stores the
 * prefab path along with the common object data. Loading reuses an object already registered under
 * the saved ID. Otherwise it loads the prefab and clones it, applying the saved state before the
 * clone's Awake registers it. The string overload of Instantiate spawns a fresh object and records
 * its prefab path so a later save can recreate it.
 */
using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace QuateVia.ZalnenorTools.serialization
{
    [DisallowMultipleComponent]
    public class DynamicMapObject : SaveableMapObject
    {
        private const byte VERSION = 1;

        public string prefabPath;

        public override MapObjectType mapObjectType
        {
            get { return MapObjectType.Dynamic; }
        }

        public override byte[] Serialize()
        {
            var data = new Protobuf.GameObject.ProtoDynamicPrefab();
            data.prefabAssetPath = this.prefabPath;
            // The prefab message is filled in place with name, ID, transform, parent and script
            // data.
            GetProtoGameObject(data);
            return ProtoSerializer.SerializeProtoObject(data);
        }

        public static DynamicMapObject LoadObject(byte[] bytes)
        {
            var data = ProtoSerializer.DeserializeProtoObject<Protobuf.GameObject.ProtoDynamicPrefab>(bytes);
            return LoadDynamicObjectData(data);
        }

        protected static DynamicMapObject LoadDynamicObjectData(Protobuf.GameObject.ProtoDynamicPrefab data)
        {
            // Looks the ID up in the registry of the GameController-tagged GameWorldState, so an
            // object still present is updated instead of duplicated.
            var obj = GameWorldState.FindObjectByID(data.objectSceneID) as DynamicMapObject;
            if (obj == null)
            {
                if (string.IsNullOrEmpty(data.prefabAssetPath))
                {
                    throw new ArgumentNullException("No prefab asset path for object " + data.objectSceneID);
                }
                var prefab = Resources.Load(data.prefabAssetPath) as GameObject;

                if (prefab == null)
                    throw new IOException("Could not load prefab at " + data.prefabAssetPath);
                PreAwakeDelegate initializer = InitObject;
                var go = Instantiate(prefab, data, initializer);

                obj = go.GetComponent<DynamicMapObject>();
            }
            else
            {

                obj.LoadProtoGameObject(data);
            }

            return obj;
        }

        /// <summary>
        /// The saved scene object ID is set before the clone becomes active, so the RegisterObject
        /// call in Awake keeps that ID instead of drawing a new one.
        /// </summary>
        private static void InitObject(DynamicMapObject obj, Protobuf.GameObject.ProtoDynamicPrefab data)
        {
            obj.prefabPath = data.prefabAssetPath;
            obj.LoadProtoGameObject(data);
        }

        private delegate void PreAwakeDelegate(DynamicMapObject obj, Protobuf.GameObject.ProtoDynamicPrefab data);

        /// <summary>
        /// The prefab is deactivated during cloning, so the clone's Awake does not run until the
        /// saved state has been applied by the initializer. The prefab is restored to its original
        /// active state right after the cloning, so also when the initializer fails, and the clone
        /// takes that state after the initializer.
        /// </summary>
        private static GameObject Instantiate(GameObject prefab, Protobuf.GameObject.ProtoDynamicPrefab data, PreAwakeDelegate initializer = null)
        {
            bool active = prefab.activeSelf;
            prefab.SetActive(false);

            var clone = Object.Instantiate(prefab);
            prefab.SetActive(active);
            if (clone == null)
            {
                throw new InvalidOperationException("Failed to instantiate Object " + prefab);
            }
            if (initializer != null)
            {
                // A prefab lacking the component gets one added, so the initializer always has a
                // target.
                var script = clone.GetComponent<DynamicMapObject>();
                if (script == null)
                {
                    script = clone.AddComponent<DynamicMapObject>();
                }
                initializer(script, data);
            }

            clone.SetActive(active);
            return clone;
        }

        internal static GameObject Instantiate(string prefabAssetPath)
        {
            var prefab = Resources.Load<GameObject>(prefabAssetPath);

            var clone = Object.Instantiate(prefab);

            var script = clone.GetComponent<DynamicMapObject>();
            if (script == null)
            {
                script = clone.AddComponent<DynamicMapObject>();
            }
            // Set after cloning; Serialize later writes it so loading can find the prefab again.
            script.prefabPath = prefabAssetPath;

            return clone;
        }
    }
}
