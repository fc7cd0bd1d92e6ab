/*
 * Holds only UI references for one ranking row; it has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class scrPreRanking : MonoBehaviour
{
    public Text txtRanking;
    public Text txtUserName;
    public Text txtCnt;
    public Image imgCreature;
}
