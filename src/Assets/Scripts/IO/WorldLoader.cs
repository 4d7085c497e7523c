using System.Xml;
using UnityEngine;

public class WorldLoader : MonoBehaviour
{
    public void LoadWorld(XmlDocument document)
    {
        throw new System.NotImplementedException("Save and load (WorldLoader.LoadWorld)");
    }
}
