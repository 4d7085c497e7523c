/*
 * Show builds one entry per nation from a template prefab and keeps the quit flag, which Ok_Click
 * reads after closing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The nations' statistics (all nations, the deleted ones too, or only the player's); at the end of a game OK goes
/// back to the main menu.
/// </summary>
public class PopupStats : PopupGeneral
{
    public GameObject List;
    public GameObject PrefabEntry;

    private bool quitAfterClosed;

    public void Show(bool globalMode, bool quitAfterClosed)
    {
        this.quitAfterClosed = quitAfterClosed;
        // The player's nation alone is the default; global mode replaces it with the world's
        // nations followed by the deleted ones.
        List<Nation> nations = new List<Nation> { Player.Instance.Controlling };
        if (globalMode)
        {
            nations = new List<Nation>(WorldController.Instance.Nations);
            nations.AddRange(WorldController.Instance.ContainerDeletedNations.GetComponentsInChildren<Nation>());
        }
        for (int i = 0; i < nations.Count; i++)
        {
            GameObject entry = Instantiate(this.PrefabEntry);
            entry.transform.SetParent(this.List.transform, false);
            // Entries are stacked 45 units apart downwards, so the third entry sits at -90.
            entry.transform.localPosition = new Vector3(0, -45 * i, 0);
            Image flag = entry.transform.Find("Flag").GetComponent<Image>();
            nations[i].ShowFlag(flag);
            // The cast to int truncates the rating, so 12.7 shows as 12.
            entry.transform.Find("Text").GetComponent<Text>().text = "评分 " + (int)nations[i].GetComponent<Statistics>().Rating + "  省份 " + WorldController.Instance.CountOwnedProvinces(nations[i]) + "  师 " + WorldController.Instance.CountDivisionsOf(nations[i]);
            entry.SetActive(true);
        }
    }

    public void Ok_Click()
    {
        // Close removes the popup from the active list and destroys it before the return to the
        // main menu.
        this.Close();
        if (this.quitAfterClosed)
        {
            Loader.Instance.GoBackToMainMenu();
        }
    }
}
