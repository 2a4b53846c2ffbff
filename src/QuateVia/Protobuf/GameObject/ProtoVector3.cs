using ProtoBuf;

namespace QuateVia.Protobuf.GameObject
{
    /// <summary>
    /// Saved form of a Vector3 (local position or scale).
    /// </summary>
    [ProtoContract]
    public class ProtoVector3
    {
        [ProtoMember(1)]
        public float x;

        [ProtoMember(2)]
        public float y;

        [ProtoMember(3)]
        public float z;

        public ProtoVector3()
        {
        }

        public ProtoVector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
