/*
 * Plays a result animation for hatching, division, gene evolution, item evolution or fusion,
 * chosen by the static strPopType, then shows the server's result from DataInfo. Start picks the
 * animator controller and scale, or the item image for ITEMEVO. Update first waits for the
 * animation, or three seconds for ITEMEVO, then shows RTN_MSG, removes the spriteAni object and,
 * where the type calls for it, builds the resulting creature with SetCreatureSprite. A mouse press
 * after that loads strExScene.
 */
using UnityEngine;
using System;
using System.Data;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class scrSpritePopup : MonoBehaviour
{
    /// <summary>
    /// Static, so a caller can set all three before loading this scene. DataInfo must carry
    /// RTN_MSG, plus ITEMIMAGEINDEX for ITEMEVO, and RTN_POSITION, CREATUREIMGINDEX and GRADE
    /// wherever Update reads them.
    /// </summary>
    public static DataRow DataInfo = null;
    public static string strExScene = string.Empty;
    public static string strPopType = string.Empty;
    
    public Camera cameraMain;
    public Text txtDesc;
    public SpriteRenderer spriterenFirst;

    /// <summary>
    /// isFinish ends the waiting phase, and isResult makes the result setup in Update run only
    /// once.
    /// </summary>
    private bool isFinish = false, isResult = false;
    private float floatTime = 0;

    // Use this for initialization
    void Start()
    {
        Screen.SetResolution(1280, 720, true);

        RuntimeAnimatorController ani = null;
        if (strPopType == "HATCHING")
        {
            ani = (RuntimeAnimatorController)Resources.Load("Image/Egg/Hatching_0", typeof(RuntimeAnimatorController));
            spriterenFirst.GetComponent<Animator>().runtimeAnimatorController = ani;
            spriterenFirst.transform.localScale = new Vector3(9, 8, 1);
        }
        else if (strPopType == "DIVISION")
        {
            ani = (RuntimeAnimatorController)Resources.Load("Image/Etc/Division_0", typeof(RuntimeAnimatorController));
            spriterenFirst.GetComponent<Animator>().runtimeAnimatorController = ani;
            spriterenFirst.transform.localScale = new Vector3(4.5f, 4.5f, 1);
        }
        else if (strPopType == "GENEEVO")
        {
            ani = (RuntimeAnimatorController)Resources.Load("Image/Etc/GeneEvo_0", typeof(RuntimeAnimatorController));
            spriterenFirst.GetComponent<Animator>().runtimeAnimatorController = ani;
            spriterenFirst.transform.localScale = new Vector3(4, 3.4f, 1);
        }
        else if (strPopType == "ITEMEVO")
        {
            // ITEMEVO keeps the existing animator and shows the used item's image instead.
            // Resources.Load gives null if that sprite is missing.
            spriterenFirst.GetComponent<SpriteRenderer>().sprite = (Sprite)Resources.Load("Image/Item/" + DataInfo["ITEMIMAGEINDEX"].ToString(), typeof(Sprite));
        }
        else if (strPopType == "FUSION")
        {
            ani = (RuntimeAnimatorController)Resources.Load("Image/Etc/Fusion_0", typeof(RuntimeAnimatorController));
            spriterenFirst.GetComponent<Animator>().runtimeAnimatorController = ani;
            spriterenFirst.transform.localScale = new Vector3(4, 4, 1);
        }
    }

    private void SetCreatureSprite(string strCREATUREIMGINDEX, string strGRADE)
    {
        // Builds a new object for the result creature. scrIdleSprite swaps each animator frame for
        // the same-named sprite from the Image/Creature/<index> sheet, so the controller, found at
        // the index minus its last character (X1 gives Image/Creature/X), is shared by indexes
        // with the same prefix. The index must have at least one character for Substring.
        GameObject spriteResult = new GameObject();
        spriteResult.AddComponent<SpriteRenderer>();
        spriteResult.AddComponent<Animator>();
        spriteResult.AddComponent<scrIdleSprite>();

        spriteResult.GetComponent<scrIdleSprite>().strImgPathName = "Image/Creature/" + strCREATUREIMGINDEX;

        RuntimeAnimatorController ani;
        Sprite spr;
        
        ani = (RuntimeAnimatorController)Resources.Load("Image/Creature/" + strCREATUREIMGINDEX.Substring(0, strCREATUREIMGINDEX.Length - 1), typeof(RuntimeAnimatorController));
        // Without a controller the creature is only a static sprite. Both branches load the same
        // sprite path and use scale 10.
        if (ani == null)
        {
            spr = (Sprite)Resources.Load("Image/Creature/" + strCREATUREIMGINDEX, typeof(Sprite));
            spriteResult.transform.localScale = new Vector3(10, 10, 10);
        }
        else
        {
            spr = (Sprite)Resources.Load("Image/Creature/" + strCREATUREIMGINDEX, typeof(Sprite));

            spriteResult.GetComponent<Animator>().runtimeAnimatorController = ani;
            spriteResult.GetComponent<scrIdleSprite>().strImgPathName = "Image/Creature/" + strCREATUREIMGINDEX;
            spriteResult.transform.localScale = new Vector3(10, 10, 10);
        }
        
        // GRADE picks the camera background: 2 gives cyan, 3 purple (120, 43, 144 of 255), 4
        // orange (255, 127, 0) and 5 red. Any other value, including 1, gives white.
        if (strGRADE == "2")
        {
            cameraMain.backgroundColor = Color.cyan;
        }
        else if (strGRADE == "3")
        {
            cameraMain.backgroundColor = new Color(120f / 255, 43f / 255, 144f / 255);
        }
        else if (strGRADE == "4")
        {
            cameraMain.backgroundColor = new Color(1f, 127f / 255, 0);
        }
        else if (strGRADE == "5")
        {
            cameraMain.backgroundColor = Color.red;
        }
        else
        {
            cameraMain.backgroundColor = Color.white;
        }

        spriteResult.GetComponent<SpriteRenderer>().sprite = spr;
        // With no parent set, localPosition is the world position, so the creature sits at z = 1.
        spriteResult.transform.localPosition = new Vector3(0, 0, 1);
        spriteResult.name = "spriteResult";
    }

    void Update()
    {
        if (isFinish == false)
        {
            if (strPopType == "ITEMEVO")
            {
                floatTime += Time.deltaTime;
                // The floor of the elapsed seconds reaching 3 means three full seconds have
                // passed.
                if (Math.Floor(Convert.ToDouble(floatTime)) >= 3)
                {
                    isFinish = true;
                    txtDesc.text = DataInfo["RTN_MSG"].ToString().Replace("\\r\\n", "\r\n");
                    floatTime = 0;
                }
            }
            else
            {
                // Non-ITEMEVO types need a scene object named spriteAni with an Animator. The wait
                // ends when layer 0's normalized time reaches 0.99, near the end of its first
                // loop.
                GameObject goSprite = GameObject.Find("spriteAni");
                Animator anim = goSprite.GetComponent<Animator>();
                if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.99f)
                {
                    isFinish = true;
                    txtDesc.text = DataInfo["RTN_MSG"].ToString().Replace("\\r\\n", "\r\n");
                }
            }
        }
        else
        {
            // Checked every frame after the wait, so the scene can be left in the same frame the
            // result appears.
            if(Input.GetMouseButton(0))
            {
                SceneManager.LoadScene(strExScene);
            }

            if (isResult == false)
            {
                isResult = true;
                Destroy(GameObject.Find("spriteAni"));

                // For HATCHING, ITEMEVO and FUSION, RTN_POSITION 200 shows only the message with
                // no creature. GENEEVO always builds a creature and DIVISION never does.
                if (strPopType == "HATCHING")
                {
                    if (DataInfo["RTN_POSITION"].ToString() == "200")
                    {
                    }
                    else
                    {
                        SetCreatureSprite(DataInfo["CREATUREIMGINDEX"].ToString(), DataInfo["GRADE"].ToString());
                    }
                }
                else if (strPopType == "DIVISION")
                {
                }
                else if (strPopType == "GENEEVO")
                {
                    SetCreatureSprite(DataInfo["CREATUREIMGINDEX"].ToString(), DataInfo["GRADE"].ToString());
                }
                else if (strPopType == "ITEMEVO")
                {
                    if (DataInfo["RTN_POSITION"].ToString() == "200")
                    {
                        
                    }
                    else
                    {
                        SetCreatureSprite(DataInfo["CREATUREIMGINDEX"].ToString(), DataInfo["GRADE"].ToString());
                    }
                }
                else if (strPopType == "FUSION")
                {
                    if (DataInfo["RTN_POSITION"].ToString() == "200")
                    {

                    }
                    else
                    {
                        SetCreatureSprite(DataInfo["CREATUREIMGINDEX"].ToString(), DataInfo["GRADE"].ToString());
                    }
                }
            }
        }
    }
}
