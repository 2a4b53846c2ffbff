using System;
using System.IO;
using ProtoBuf.Meta;
using QuateVia.Protobuf.GameObject;

namespace QuateVia.ZalnenorTools.serialization
{
    /// <summary>
    /// The protobuf-net model for all save data: the world state, the saved game objects and their
    /// dynamic prefab subtype, and the vector and quaternion messages they contain.
    /// </summary>
    public class SaveDataSerializer
    {
        private readonly RuntimeTypeModel model;

        public SaveDataSerializer()
        {
            model = RuntimeTypeModel.Create("SaveDataSerializer");
            model.Add(typeof(ProtoWorldState), true);
            model.Add(typeof(ProtoGameObject), true);
            model.Add(typeof(ProtoDynamicPrefab), true);
            model.Add(typeof(ProtoVector3), true);
            model.Add(typeof(ProtoQuaternion), true);
        }

        public void Serialize(Stream dest, object value)
        {
            model.Serialize(dest, value);
        }

        public object Deserialize(Stream source, object value, Type type)
        {
            return model.Deserialize(source, value, type);
        }
    }
}
