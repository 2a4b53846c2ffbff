/*
 * Keeps the registry of identifiable scene objects keyed by scene object ID, and saves or restores
 * the scene in two files per scene. The state file holds one ProtoWorldState message with the
 * scene name and random seed, and the content file holds a stream of object records. Awake must
 * run before any load or save, since it builds both file paths. Objects add themselves through
 * RegisterObject from their own Awake. SaveContent writes each saveable or deleted entry.
 * LoadContent replays the records: it destroys deleted objects, restores placed ones and creates
 * dynamic ones, then reattaches parents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuateVia.ZalnenorTools.serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = System.Random;

public class GameWorldState : MonoBehaviour
{
    public bool debugLogging = false;

    /// <summary>
    /// Registry of every registered object by scene object ID; entries of type Deleted carry a null
    /// object and mark scene objects removed from the world.
    /// </summary>
    public Dictionary<int, IdentifiableObjectInfo> sceneObjects = new Dictionary<int, IdentifiableObjectInfo>();

    private QuateVia.Protobuf.GameObject.ProtoWorldState _state = new QuateVia.Protobuf.GameObject.ProtoWorldState();

    private Random _random;
    /// <summary>
    /// Created on first access and then cached. It is seeded from the state when that seed is
    /// nonzero and otherwise uses the default seed, so LoadState must run before the first access
    /// for a saved seed to take effect.
    /// </summary>
    public Random random
    {
        get
        {
            if (_random == null)
            {
                if (_state.randomSeed != 0)
                {
                    _random = new Random(_state.randomSeed);
                }
                else
                {
                    _random = new Random();
                }
            }
            return _random;
        }
    }

    public string SceneName
    {
        get { return _state.sceneName; }
    }


    private FileInfo statusFile;
    private FileInfo contentFile;


    /// <summary>
    /// File names include the active scene name, so each scene has its own pair of save files. They
    /// are kept in the folder "scenes" of the game's data folder.
    /// </summary>
    private void Awake()
    {
        _state.sceneName = SceneManager.GetActiveScene().name;
        string folder = Path.Combine(QuateVia.LaunchConfig.Instance.DataFolder, "scenes");
        statusFile = new FileInfo(Path.Combine(folder, "SavedScene_state_" + _state.sceneName + ".save"));
        contentFile = new FileInfo(Path.Combine(folder, "SavedScene_content_" + _state.sceneName + ".save"));
    }

    //Run this method to start loading the saved state
    public void LoadState()
    {
        if (!statusFile.Exists)
        {
            return;
        }

        // The whole file is a single ProtoWorldState message, and it replaces the current state,
        // scene name included.
        byte[] allBytes = QuateVia.files.FileOperations.ReadBinaryFileBytesAuto(statusFile);
        using (var memoryStream = new MemoryStream(allBytes, 0, allBytes.Length))
        using (var br = new BinaryReader(memoryStream))
        {
            int size = (int)memoryStream.Length;

            byte[] bytes = br.ReadBytes(size);


            _state = ProtoSerializer.DeserializeProtoObject<QuateVia.Protobuf.GameObject.ProtoWorldState>(bytes);
        }

    }

    public void SaveState()
    {
        MemoryStream memoryStream;
        using (memoryStream = new MemoryStream())
        using (var bw = new BinaryWriter(memoryStream))
        {
            byte[] data = ProtoSerializer.SerializeProtoObject(_state);
            // BinaryWriter.Write(byte[]) adds no length prefix, so the file holds exactly the
            // message bytes that LoadState reads back whole.
            bw.Write(data);
        }

        // ToArray still works on a disposed MemoryStream, so the buffer can be read after the
        // using block.
        QuateVia.files.FileOperations.WriteBinaryFileAuto(memoryStream.ToArray(), statusFile);
        // Refresh updates the cached FileInfo so a later Exists check in LoadState sees the
        // written file.
        statusFile.Refresh();
    }

    public void LoadContent()
    {
        if (!contentFile.Exists)
        {
            return;
        }
        // Child and parent ID pairs, applied only after every record is read because a parent may
        // come later in the stream than its child.
        var loadQueue = new List<QuateVia.Tuple<int, int>>();

        byte[] allBytes = QuateVia.files.FileOperations.ReadBinaryFileBytesAuto(contentFile);
        using (var memoryStream = new MemoryStream(allBytes, 0, allBytes.Length))
        using (var br = new BinaryReader(memoryStream))
        {
            long length = memoryStream.Length;


            // Each record is an int32 ID and a type byte; every type except Deleted is followed by
            // an int32 length and that many payload bytes, as written by SaveContent.
            while (memoryStream.Position < length)
            {
                int objectID = br.ReadInt32();

                var type = (MapObjectType)br.ReadByte();

                if (type == MapObjectType.Deleted)
                {
                    // The object may already be gone, so destroying is skipped on null, but the
                    // registry is still updated.
                    var objectToDelete = FindObjectByID(objectID, sceneObjects);
                    if (objectToDelete != null)
                    {
                        Destroy(objectToDelete.gameObject);
                    }
                    DeleteObject(objectID, sceneObjects);
                }
                else
                {
                    int size = br.ReadInt32();
                    if (size <= 0)
                    {
                        throw new IOException("Invalid data length");
                    }

                    byte[] bytes = br.ReadBytes(size);

                    SaveableMapObject obj = null;

                    switch (type)
                    {
                        case MapObjectType.Saveable:
                            // Saveable records restore objects already placed in the scene, so the
                            // object must have registered itself before loading; a missing one
                            // throws.
                            obj = (SaveableMapObject)FindObjectByID(objectID, sceneObjects);
                            if (obj == null)
                            {
                                throw new ArgumentOutOfRangeException("Could not find scene object " + objectID);
                            }
                            obj.Deserialize(bytes);
                            break;
                        case MapObjectType.Dynamic:
                            // Dynamic records reuse a registered object with the same ID if there
                            // is one and otherwise instantiate its prefab.
                            obj = DynamicMapObject.LoadObject(bytes);
                            break;
                        default:
                            throw new IOException("Unsupported type " + type);
                    }
                    // A parent ID of 0 means the object had no identifiable parent.
                    if (obj.parentSceneObjectID != 0)
                    {
                        loadQueue.Add(new QuateVia.Tuple<int, int>(obj.sceneObjectID, obj.parentSceneObjectID));
                    }
                }
            }
        }

        for (int i = 0; i < loadQueue.Count; i++)
        {
            var item = loadQueue[i];
            var child = FindObjectByID(item.First, sceneObjects);
            var parent = FindObjectByID(item.Second, sceneObjects);
            // worldPositionStays is false, so the saved local position, rotation and scale are
            // kept relative to the new parent.
            child.transform.SetParent(parent.transform, false);
        }

    }

    /// <summary>
    /// With no dictionary given, uses the registry of the GameWorldState on the object tagged
    /// GameController. Returns null for unknown IDs and for Deleted markers, whose object is null.
    /// </summary>
    public static IdentifiableMapObject FindObjectByID(int sceneObjectID, Dictionary<int, IdentifiableObjectInfo> registeredSceneObjects = null)
    {
        if (registeredSceneObjects == null)
        {
            var gws = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameWorldState>();
            registeredSceneObjects = gws.sceneObjects;
        }
        if (registeredSceneObjects.ContainsKey(sceneObjectID))
        {
            return registeredSceneObjects[sceneObjectID].identifiableObject;
        }
        return null;
    }

    public void SaveContent()
    {
        List<int> keysToRemove = null;

        MemoryStream memoryStream;
        using (memoryStream = new MemoryStream())
        using (var bw = new BinaryWriter(memoryStream))
        {

            foreach (var pair in sceneObjects)
            {
                int objectID = pair.Key;
                var info = pair.Value;
                var obj = info.identifiableObject;
                MapObjectType type = info.mapObjectType;

                // Unity's overloaded null check is true for destroyed objects, so dynamic entries
                // whose instance was destroyed are dropped from the registry rather than saved.
                if (obj == null && info.IsDynamic)
                {
                    // Removal waits until after the loop because changing a Dictionary while
                    // enumerating it throws.
                    if (keysToRemove == null)
                    {
                        keysToRemove = new List<int>();
                    }
                    keysToRemove.Add(objectID);
                    continue;
                }

                // Plain identifiable objects are only tracked, never written.
                if (type == MapObjectType.Identifiable)
                {
                    continue;
                }

                bw.Write(objectID);

                bw.Write((byte)type);

                // Deletion records carry no payload, matching the reader in LoadContent.
                if (type == MapObjectType.Deleted)
                {
                    continue;
                }

                var saveObj = (SaveableMapObject)obj;
                byte[] bytes = saveObj.Serialize();

                bw.Write(bytes.Length);
                bw.Write(bytes);
            }
        }
        QuateVia.files.FileOperations.WriteBinaryFileAuto(memoryStream.ToArray(), contentFile);
        contentFile.Refresh();
        if (keysToRemove != null)
        {
            for (int i = 0; i < keysToRemove.Count; i++)
            {
                int key = keysToRemove[i];
                sceneObjects.Remove(key);
            }
        }
    }

    /// <summary>
    /// ID 0 means no ID yet, for example an object freshly added in the editor, so a random nonzero
    /// ID not already in the registry is drawn. An ID that is already registered has its entry
    /// replaced. The ID is returned so the caller can store it.
    /// </summary>
    internal static int RegisterObject(int sceneObjectID, IdentifiableObjectInfo info, Dictionary<int, IdentifiableObjectInfo> sceneObjects = null)
    {
        if (sceneObjects == null)
        {
            var gws = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameWorldState>();
            sceneObjects = gws.sceneObjects;
        }
        if (sceneObjectID == 0)
        {
            //No default value for the id parameter and we've loaded the scene object in the editor
            do
            {
                // The int overload of Range excludes the upper bound, so int.MaxValue is never
                // drawn.
                sceneObjectID = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            } while (sceneObjectID == 0
                     || sceneObjects.ContainsKey(sceneObjectID));
        }
        sceneObjects[sceneObjectID] = info;
        return sceneObjectID;
    }

    //Delete object from world, doesn't delete the gameObject
    private static void DeleteObject(int sceneObjectID, Dictionary<int, IdentifiableObjectInfo> objectsDic = null)
    {
        // Zero is the unassigned ID and cannot name an object.
        if (sceneObjectID == 0)
        {
            throw new ArgumentException("Object ID cannot be 0");
        }
        if (objectsDic == null)
        {
            var gws = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameWorldState>();
            objectsDic = gws.sceneObjects;
        }

        IdentifiableObjectInfo info;
        // A dynamic entry is removed outright; any other ID, registered or not, ends up as a
        // Deleted marker with no object.
        if (objectsDic.ContainsKey(sceneObjectID))
        {
            info = objectsDic[sceneObjectID];
            if (info.IsDynamic)
            {
                //these objects are instantiated and will be destroyed right away - no need to keep them in data
                objectsDic.Remove(sceneObjectID);
                return;
            }
            //there's the chance there is an editor-instatiated version of the object, which we need to overwrite with our deletion command
        }
        info = new IdentifiableObjectInfo(MapObjectType.Deleted, null);
        objectsDic[sceneObjectID] = info;
    }


}
