/*
 * Keeps one relation value between -100 and 100 for each pair of nations, stored under a key made
 * of the two UIDContainer UIDs joined by an underscore. A pair may be stored in either key order,
 * so every read and write checks both keys, and only SetRelation adds new pairs. Relations are
 * written to XML once per pair and rebuilt from it through SetRelation.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

public class RelationController : MonoBehaviour, XMLManageable
{
    public static RelationController Instance;

    private Dictionary<string, float> Relations;

    void Awake()
    {
        Instance = this;
        Relations = new Dictionary<string, float>();
    }

    /// <summary>
    /// Visits every ordered pair, but only the first visit adds a key; the reverse visit finds that
    /// key and overwrites it with 0, so each pair ends with a single entry.
    /// </summary>
    public void ResetAllRelations()
    {
        foreach (Nation nat1 in WorldController.Instance.Nations)
        {
            foreach (Nation nat2 in WorldController.Instance.Nations)
            {
                if (nat1 != nat2)
                {
                    SetRelation(nat1, nat2, 0);
                }
            }
        }
    }


    /// <summary>
    /// Returns 0 when either nation is null or the pair was never set. Example: after
    /// SetRelation(A, B, 40) the key is A_B, and GetRelation(B, A) still finds it through the
    /// second lookup.
    /// </summary>
    public float GetRelation(Nation nation1, Nation nation2)
    {
        if (nation1 != null && nation2 != null)
        {
            if (Relations.ContainsKey(nation1.GetComponent<UIDContainer>().UID + "_" + nation2.GetComponent<UIDContainer>().UID))
            {

                return Relations[nation1.GetComponent<UIDContainer>().UID + "_" + nation2.GetComponent<UIDContainer>().UID];
            }
            if (Relations.ContainsKey(nation2.GetComponent<UIDContainer>().UID + "_" + nation1.GetComponent<UIDContainer>().UID))
            {
                return Relations[nation2.GetComponent<UIDContainer>().UID + "_" + nation1.GetComponent<UIDContainer>().UID];
            }
        }
        return 0;


    }

    /// <summary>
    /// Clamps first, so SetRelation(A, B, 150) stores 100. An existing entry is overwritten in
    /// whichever key order it exists; only when neither order exists is a new key added, with
    /// nation1 first.
    /// </summary>
    public void SetRelation(Nation nation1, Nation nation2, float rel)
    {
        rel = Mathf.Clamp(rel, -100, 100);

        bool done = false;
        if (Relations.ContainsKey(nation1.GetComponent<UIDContainer>().UID + "_" + nation2.GetComponent<UIDContainer>().UID))
        {
            Relations[nation1.GetComponent<UIDContainer>().UID + "_" + nation2.GetComponent<UIDContainer>().UID] = rel;
            done = true;
        }
        if (Relations.ContainsKey(nation2.GetComponent<UIDContainer>().UID + "_" + nation1.GetComponent<UIDContainer>().UID))
        {
            Relations[nation2.GetComponent<UIDContainer>().UID + "_" + nation1.GetComponent<UIDContainer>().UID] = rel;
            done = true;
        }
        if (!done)
            Relations.Add(nation1.GetComponent<UIDContainer>().UID + "_" + nation2.GetComponent<UIDContainer>().UID, rel);
    }

    /// <summary>
    /// Changes only pairs already stored and clamps after adding, so 90 plus 20 becomes 100; a pair
    /// never set stays absent and keeps reading as 0.
    /// </summary>
    public void AddRelation(Nation nation1, Nation nation2, float rel)
    {
        if (nation1 != null && nation2 != null)
        {
            string key1 = nation1.GetComponent<UIDContainer>().UID + "_" + nation2.GetComponent<UIDContainer>().UID;
            string key2 = nation2.GetComponent<UIDContainer>().UID + "_" + nation1.GetComponent<UIDContainer>().UID;

            if (Relations.ContainsKey(key1))
            {
                Relations[key1] += rel;
                Relations[key1] = Mathf.Clamp(Relations[key1], -100, 100);
            }
            if (Relations.ContainsKey(key2))
            {
                Relations[key2] += rel;
                Relations[key2] = Mathf.Clamp(Relations[key2], -100, 100);
            }
        }
    }




    public XmlElement GetXMLElement(XmlDocument document)
    {
        XmlElement eRelations = document.CreateElement("relations");

        // Records each pair written so the reverse visit (B, A) after (A, B) is skipped; unset
        // pairs are still written, with the 0 that GetRelation returns.
        HashSet<string> relDone = new HashSet<string>();

        foreach (Nation nat1 in WorldController.Instance.Nations)
        {
            foreach (Nation nat2 in WorldController.Instance.Nations)
            {
                if (nat1 != nat2)
                {
                    if(!relDone.Contains(nat1.GetComponent<UIDContainer>().UID + "_" + nat2.GetComponent<UIDContainer>().UID)
                         && !relDone.Contains(nat2.GetComponent<UIDContainer>().UID + "_" + nat1.GetComponent<UIDContainer>().UID))
                    {
                        relDone.Add(nat1.GetComponent<UIDContainer>().UID + "_" + nat2.GetComponent<UIDContainer>().UID);
                        XmlElement eRelation = document.CreateElement("relation");
                        eRelations.AppendChild(eRelation);
                        eRelation.SetAttribute("nation1_uid", nat1.GetComponent<UIDContainer>().UID);
                        eRelation.SetAttribute("nation2_uid", nat2.GetComponent<UIDContainer>().UID);
                        eRelation.SetAttribute("value",GetRelation(nat1, nat2).ToString());
                    }
                }
            }
        }
        return eRelations;
    }

    public void ParseFromXML(XmlElement element)
    {
        // Replaces the whole dictionary, so pairs missing from the XML read as 0 afterwards;
        // loaded values are clamped again through SetRelation.
        Relations = new Dictionary<string, float>();
        foreach (XmlElement eRelation in element.ChildNodes)
        {
            Nation nat1 = WorldController.Instance.GetNationByUID(eRelation.GetAttribute("nation1_uid"));
            Nation nat2 = WorldController.Instance.GetNationByUID(eRelation.GetAttribute("nation2_uid"));
            SetRelation(nat1, nat2, float.Parse(eRelation.GetAttribute("value")));
        }
    }
}
