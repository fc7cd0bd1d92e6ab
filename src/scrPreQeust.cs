/*
 * Holds the UI references for one quest entry and routes its complete click, with the quest row,
 * to scrQuest in "scQuest" or to scrCheck in "scCheck". Start and Update are empty.
 */
using System.Data;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class scrPreQeust : MonoBehaviour
{
    public Text txtQuestDesc;
    public GameObject btnComplete;
    public Text txtRewardCount;
    public Text txtRewardItemName;
    public RawImage imgRewardItem;
    public DataRow drInfo;


    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void btnComplete_Click()
    {
        Scene activeScene = SceneManager.GetActiveScene();
        if (activeScene.name == "scQuest")
        {
            scrQuest _Quest = GetComponentInParent<scrQuest>();
            _Quest.btnComplete_Click(drInfo);
        }
        else if (activeScene.name == "scCheck")
        {
            scrCheck _Check = GetComponentInParent<scrCheck>();
            _Check.btnComplete_Click(drInfo);
        }
    }
}
