/*
 * Copies Unity vectors and quaternions component by component to and from their protobuf message
 * types, so saved objects can store local transform values and restore them unchanged.
 */
using QuateVia.Protobuf.GameObject;
using UnityEngine;

namespace QuateVia.ZalnenorTools.serialization
{
    public static class ProtoConversion
    {
        public static Vector3 ProtoToVec3(ProtoVector3 v)
        {
            return new Vector3(v.x, v.y, v.z);
        }

        public static Quaternion ProtoToQuaternion(ProtoQuaternion q)
        {
            return new Quaternion(q.x, q.y, q.z, q.w);
        }

        public static ProtoVector3 Vec3ToProto(Vector3 vec)
        {
            return new ProtoVector3(vec.x, vec.y, vec.z);
        }
        public static ProtoQuaternion QuaternionToProto(Quaternion q)
        {
            return new ProtoQuaternion(q.x, q.y, q.z, q.w);
        }
    }
}
