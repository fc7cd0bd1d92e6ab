/*
 * Forwards a stage entry button click to the parent scrStage, passing this object's name to
 * identify the stage.
 */
using UnityEngine;
using UnityEngine.UI;

public class scrPreStage : MonoBehaviour {
    public Image imgCreatrue;
    public Text txtStageDesc;
    public Text txtStageTitle;
    public Button btnEnter;

    public void btnEnter_Click() {
        var parent = GetComponentInParent<scrStage>();
        parent.btnEnter_Click(gameObject.name);
    }
}
