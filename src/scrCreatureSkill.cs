/*
 * Holds a private data row, with empty Start and LateUpdate hooks.
 */
using System.Data;
using UnityEngine;
using UnityEngine.UI;

public class scrCreatureSkill : MonoBehaviour
{
    private DataRow drInfo;

    void Start()
    {
    }

    void LateUpdate()
    {
    }
}
