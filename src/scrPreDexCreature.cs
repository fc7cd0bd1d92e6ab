/*
 * Handles the click on one creature entry and routes it by the active scene's name to that scene's
 * controller, found on this object or one of its parents. The scDex and scBattle controllers
 * receive only the data row. The creature, evolution-fusion and creature-selection scenes also
 * receive a multi-line text of name, grade, stats and description built from the row. In any other
 * scene the click does nothing.
 */
using System.Data;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class scrPreDexCreature : MonoBehaviour
{
    public DataRow drInfo;
    public Button btnDexCreature;

    public void btnDexCreature_Click()
    {
        Scene activeScene = SceneManager.GetActiveScene();
        if (activeScene.name == "scDex")
        {
            scrDex _scrDex = GetComponentInParent<scrDex>();
            _scrDex.btnDexCreature_Click(drInfo);
        }
        else if (activeScene.name == "scCreature")
        {
            scrCreature _scrCreature = GetComponentInParent<scrCreature>();

            // Text layout: the name, a blank line, grade and the five stats one per line, another
            // blank line, then the description.
            string str = drInfo["CREATURENAME"].ToString() + "\r\n\r\n" +
                         "등급 : " + drInfo["GRADENAME"].ToString() + "\r\n" +
                         "HP : " + drInfo["HP"].ToString() + "\r\n" +
                         "ATK : " + drInfo["ATK"].ToString() + "\r\n" +
                         "DEF : " + drInfo["DEF"].ToString() + "\r\n" +
                         "SPD : " + drInfo["SPD"].ToString() + "\r\n" +
                         "INT : " + drInfo["INT"].ToString() + "\r\n\r\n" +
                         drInfo["CREATUREDESC"].ToString();

            _scrCreature.btnDexCreature_Click(str, drInfo);
        }
        else if (activeScene.name == "scEvoFusionPopup")
        {
            scrEvoFusionPopup _scrEvoFusionPopup = GetComponentInParent<scrEvoFusionPopup>();

            string str = drInfo["CREATURENAME"].ToString() + "\r\n\r\n" +
                         "등급 : " + drInfo["GRADENAME"].ToString() + "\r\n" +
                         "HP : " + drInfo["HP"].ToString() + "\r\n" +
                         "ATK : " + drInfo["ATK"].ToString() + "\r\n" +
                         "DEF : " + drInfo["DEF"].ToString() + "\r\n" +
                         "SPD : " + drInfo["SPD"].ToString() + "\r\n" +
                         "INT : " + drInfo["INT"].ToString() + "\r\n\r\n" +
                         drInfo["CREATUREDESC"].ToString();
    
            _scrEvoFusionPopup.btnDexCreature_Click(str, drInfo);
        }
        else if(activeScene.name == "scBattle")
        {
            scrBattle _scrBattle = GetComponentInParent<scrBattle>();
            _scrBattle.btnDexCreature_Click(drInfo);
        }
        else if (activeScene.name == "scSelectCreaturePopup")
        {
            scrSelectCreaturePopup _scrSelectCreaturePopup = GetComponentInParent<scrSelectCreaturePopup>();

            // The same layout with an added fatigue line from FATIGUE before the description.
            string str = drInfo["CREATURENAME"].ToString() + "\r\n\r\n" +
                         "등급 : " + drInfo["GRADENAME"].ToString() + "\r\n" +
                         "HP : " + drInfo["HP"].ToString() + "\r\n" +
                         "ATK : " + drInfo["ATK"].ToString() + "\r\n" +
                         "DEF : " + drInfo["DEF"].ToString() + "\r\n" +
                         "SPD : " + drInfo["SPD"].ToString() + "\r\n" +
                         "INT : " + drInfo["INT"].ToString() + "\r\n" +
                         "피로도 : " + drInfo["FATIGUE"].ToString() + "\r\n\r\n" +
                         drInfo["CREATUREDESC"].ToString();
    
            _scrSelectCreaturePopup.btnDexCreature_Click(str, drInfo);
        }
    }
}
