using ProtoBuf;

namespace QuateVia.Protobuf.GameObject
{
    /// <summary>
    /// Saved state of an object created at run time from a Resources prefab; the path lets loading
    /// recreate it.
    /// </summary>
    [ProtoContract]
    public class ProtoDynamicPrefab : ProtoGameObject
    {
        [ProtoMember(1)]
        public string prefabAssetPath;
    }
}
