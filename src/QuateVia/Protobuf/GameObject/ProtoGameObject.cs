using ProtoBuf;

namespace QuateVia.Protobuf.GameObject
{
    /// <summary>
    /// Saved state of one saveable scene object: name, id, active state, local transform, parent id
    /// and the bytes of its saveable scripts. Dynamic prefabs extend it with their prefab path.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(100, typeof(ProtoDynamicPrefab))]
    public class ProtoGameObject
    {
        [ProtoMember(1)]
        public string name;

        [ProtoMember(2)]
        public int objectSceneID;

        [ProtoMember(3)]
        public bool isActive;

        [ProtoMember(4)]
        public ProtoVector3 position;

        [ProtoMember(5)]
        public ProtoQuaternion rotation;

        [ProtoMember(6)]
        public ProtoVector3 scale;

        [ProtoMember(7)]
        public int parentGameObjectSceneID;

        /// <summary>
        /// Null when the object has no saveable scripts.
        /// </summary>
        [ProtoMember(8)]
        public byte[] additionalDataBytes;
    }
}
