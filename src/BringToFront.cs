/*
 * Whenever enabled, makes its object the last sibling, so UI renders it above its siblings.
 */
using UnityEngine;

[AddComponentMenu("UI/Effects/BringToFront")]

public class BringToFront : MonoBehaviour
{
    void OnEnable()
    {
        this.transform.SetAsLastSibling();
    }
}
