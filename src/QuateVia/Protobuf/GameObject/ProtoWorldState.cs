using ProtoBuf;

namespace QuateVia.Protobuf.GameObject
{
    /// <summary>
    /// Root of a scene's state file.
    /// </summary>
    [ProtoContract]
    public class ProtoWorldState
    {
        /// <summary>
        /// 0 means no seed was saved.
        /// </summary>
        [ProtoMember(1)]
        public int randomSeed;

        [ProtoMember(2)]
        public string sceneName;
    }
}
