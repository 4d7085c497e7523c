using UnityEngine;

public class WorldSaver : MonoBehaviour
{
    public static WorldSaver Instance;

    void Awake()
    {
        Instance = this;
    }

    public void SaveToXML(string path)
    {
        throw new System.NotImplementedException("Save and load (WorldSaver.SaveToXML)");
    }
}
