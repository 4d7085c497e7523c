/*
 * Data holder for one message; RelatedNations starts as an empty list when the component wakes.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfoMessage : MonoBehaviour
{
    public string Content;
    public List<Nation> RelatedNations;
    public bool HideIfPlayerIsRelated;
    public bool IsNewsItem;

    void Awake()
    {
        RelatedNations = new List<Nation>();
    }
}
