/*
 * Fills the ranking scene's two lists from one per-user search, then fills the top status texts.
 * Table index 2 gives the battle ranking rows, with rank, user name and count. Table index 4 gives
 * the creature ranking rows, whose stat goes into the count text and whose creature sprite is
 * loaded by image index. The lists are built once in Start and never cleared, and Escape goes back
 * to the main scene.
 */
using System.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class scrRanking : MonoBehaviour
{
    public Text txtUserGold;
    public Text txtUserMny;
    public Text txtUserExper;
    public Text txtUserGene;

    public GameObject preRackingObject;
    public GameObject preRackingCreature;

    public Transform RankingBattleContent;
    public Scrollbar RankingBattleScrollbar;

    public Transform RankingCreatureContent;
    public Scrollbar RankingCreatureScrollbar;

    private clsGeneMethod _clsGeneMethod = new clsGeneMethod();
    private clsDb _clsDb = new clsDb();

    private void Start()
    {
        Screen.SetResolution(1280, 720, true);

        GridViewBinding();

        _clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene, txtUserMny, txtUserGold);

    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            SceneManager.LoadScene("scMain");
        }
    }

    void GridViewBinding()
    {
        DataSet dsResult = _clsDb.CallProcedure("SP_ucFrmRank_Search", new string[] {"@PS_USERID|"+clsVar.strUserId });

        if (dsResult != null)
        {
            if (dsResult.Tables.Count > 0)
            {

                // The result must carry at least five tables, since indexes 2 and 4 are read
                // directly.
                for(int i=0;i<dsResult.Tables[2].Rows.Count;i++)
                {
                    GameObject clone = Instantiate(preRackingObject);
                    scrPreRanking sp = clone.GetComponent<scrPreRanking>();

                    sp.txtRanking.text = dsResult.Tables[2].Rows[i]["RANKING"].ToString();
                    sp.txtUserName.text = dsResult.Tables[2].Rows[i]["USERNAME"].ToString();
                    sp.txtCnt.text = dsResult.Tables[2].Rows[i]["CNT"].ToString();

                    clone.transform.SetParent(RankingBattleContent);
                }

                for (int i = 0; i < dsResult.Tables[4].Rows.Count; i++)
                {
                    GameObject clone = Instantiate(preRackingCreature);
                    scrPreRanking sp = clone.GetComponent<scrPreRanking>();

                    sp.txtRanking.text = dsResult.Tables[4].Rows[i]["RANKING"].ToString();
                    sp.txtUserName.text = dsResult.Tables[4].Rows[i]["USERNAME"].ToString();
                    // The creature list uses the same scrPreRanking script as the battle list,
                    // with STAT placed in the count text.
                    sp.txtCnt.text = dsResult.Tables[4].Rows[i]["STAT"].ToString();

                    string strPath = "Image/Creature/" + dsResult.Tables[4].Rows[i]["CREATUREIMGINDEX"].ToString();

                    Sprite[] textures;
                    // LoadAll returns every sprite at the path, such as the slices of one sheet.
                    // The first is shown, and when none is found the prefab's image is kept.
                    textures = Resources.LoadAll<Sprite>(strPath);

                    if (textures != null && textures.Length > 0)
                    {
                        sp.imgCreature.sprite = textures[0];
                    }

                    clone.transform.SetParent(RankingCreatureContent);
                }

            }

        }
    }



}
