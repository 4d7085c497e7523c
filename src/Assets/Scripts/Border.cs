/*
 * Holds the sprite used for a border.
 */
using UnityEngine;

public class Border : MonoBehaviour
{
    public Sprite BorderSprite;
}
