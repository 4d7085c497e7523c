/*
 * Picks the savegame file location on wake and starts saving through WorldSaver or loading into a
 * freshly instantiated game world.
 */
using UnityEngine;

public class SavegameManager : MonoBehaviour
{
    public static SavegameManager Instance;

    public static string SavegamePath;
    

    void Awake()
    {
        Instance = this;
        // Desktop builds put savegame.xml beside the data folder, mobile builds in the persistent
        // data folder.
        if (!Application.isMobilePlatform)
        {
            SavegamePath = Application.dataPath + System.IO.Path.DirectorySeparatorChar + "savegame.xml";
        }
        else
        {
            SavegamePath = Application.persistentDataPath + System.IO.Path.DirectorySeparatorChar + "savegame.xml";
        }
    }

    public void CreateSavegame(string path)
    {
        WorldSaver.Instance.SaveToXML(path);
    }

    public void LoadSavegame(string path)
    {
        if (WorldController.Instance != null)
        {
            // DestroyImmediate removes the old world at once rather than at frame end, before the
            // new prefab is instantiated.
            DestroyImmediate(WorldController.Instance.gameObject);
        }

        Instantiate(Loader.Instance.GameWorldPrefab);
        WorldController.Instance.SetupWorld(path);
    }
}
