/*
 * Spawns the prefab at spawnPrefabPath as a saveable dynamic object under the object named
 * PossibleParent.
 */
using UnityEngine;

namespace QuateVia.ZalnenorTools.serialization
{
    public class ObjectSpawner : MonoBehaviour {

        public string spawnPrefabPath;

        public void Spawn()
        {
            var go = DynamicMapObject.Instantiate(spawnPrefabPath);
            go.transform.parent = GameObject.Find("PossibleParent").transform;
        }
    }
}
