/*
 * Empty abstract MonoBehaviour base for the Aim marker types, which HasGlobalAim checks by type.
 */
using UnityEngine;

public abstract class GlobalAim : MonoBehaviour
{
}
