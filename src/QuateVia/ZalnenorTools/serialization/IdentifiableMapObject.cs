/*
 * Gives a scene object a persistent ID and registers it with the world registry on Awake, also in
 * edit mode, so IDs assigned in the editor are stored with the scene.
 */
using UnityEngine;

namespace QuateVia.ZalnenorTools.serialization
{
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    public class IdentifiableMapObject : MonoBehaviour
    {
        [HideInInspector] public int sceneObjectID;

        public virtual MapObjectType mapObjectType
        {
            get { return MapObjectType.Identifiable; }
        }

        protected virtual void Awake()
        {
            // Stores the returned ID, which replaces 0 with a new random one.
            sceneObjectID = GameWorldState.RegisterObject(sceneObjectID, new IdentifiableObjectInfo(mapObjectType, this));
        }
    }

    [System.Serializable]
    public struct IdentifiableObjectInfo
    {
        public MapObjectType mapObjectType;

        public IdentifiableMapObject identifiableObject;

        public IdentifiableObjectInfo(MapObjectType mapObjectType, IdentifiableMapObject identifiableObject)
        {
            this.mapObjectType = mapObjectType;
            this.identifiableObject = identifiableObject;
        }

        public bool IsDynamic
        {
          // True for Dynamic and any type whose underlying value is higher.
          get { return mapObjectType >= MapObjectType.Dynamic; }
        }
    }
}
