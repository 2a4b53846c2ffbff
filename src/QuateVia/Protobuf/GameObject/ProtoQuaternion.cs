using ProtoBuf;

namespace QuateVia.Protobuf.GameObject
{
    /// <summary>
    /// Saved form of a Quaternion, components in x, y, z, w order.
    /// </summary>
    [ProtoContract]
    public class ProtoQuaternion
    {
        [ProtoMember(1)]
        public float x;

        [ProtoMember(2)]
        public float y;

        [ProtoMember(3)]
        public float z;

        [ProtoMember(4)]
        public float w;

        public ProtoQuaternion()
        {
        }

        public ProtoQuaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }
}
