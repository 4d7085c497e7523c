using UnityEngine;

/// <summary>
/// The unique id of a nation, province or corps, used as the key in the savegame.
/// </summary>
public class UIDContainer : MonoBehaviour
{
    public string UID;

    void Awake()
    {
        this.UID = System.Guid.NewGuid().ToString("N");
    }
}
