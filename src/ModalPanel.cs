/*
 * Runs one shared dialog: Instance() finds or creates the ModalPanel, and MessageBox fills in the
 * title, question and icon, shows the buttons for the chosen type, and wires each button to close
 * the panel and then run its action. Awake moves the content and buttons under modalPanelObject,
 * so hiding that object hides them all. Each call replaces the listeners that SetButton adds, so
 * no action passed to an earlier call remains on a button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ModalPanel : MonoBehaviour
{
    public Text title;
    public Text question;
    public Image iconImage;
    public Button yesButton;
    public Button noButton;
    public Button cancelButton;
    public Button okButton;
    public GameObject modalPanelObject;

    private static ModalPanel modalPanel;

    public static ModalPanel Instance()
    {
        if (!modalPanel)
        {
            modalPanel = FindObjectOfType<ModalPanel>();
            if (!modalPanel)
            {
                modalPanel = new GameObject("ModalPanel").AddComponent<ModalPanel>();
            }
        }

        return modalPanel;
    }

    private void Awake()
    {
        //패널을 닫으면 내용과 버튼도 같이 숨긴다
        foreach (Component ui in new Component[] { title, question, iconImage, yesButton, noButton, cancelButton, okButton })
        {
            ui.transform.SetParent(modalPanelObject.transform, false);
        }
        modalPanelObject.SetActive(false);
    }

    //messageType : "Ok" 확인 버튼, "YesNo" 예/아니오 버튼
    public void MessageBox(Sprite icon, string title, string question, UnityAction yesEvent, UnityAction noEvent, UnityAction cancelEvent, UnityAction okEvent, bool iconActive, string messageType)
    {
        modalPanelObject.SetActive(true);
        // SetAsLastSibling draws the panel on top of its siblings in the Canvas.
        modalPanelObject.transform.SetAsLastSibling();

        SetButton(yesButton, yesEvent, messageType == "YesNo");
        SetButton(noButton, noEvent, messageType == "YesNo");
        // Cancel shows only for a YesNo box that was given a cancel action; any messageType other
        // than "Ok" or "YesNo" shows no button at all.
        SetButton(cancelButton, cancelEvent, cancelEvent != null && messageType == "YesNo");
        SetButton(okButton, okEvent, messageType == "Ok");

        this.title.text = title;
        this.question.text = question;
        this.iconImage.sprite = icon;
        this.iconImage.gameObject.SetActive(iconActive);
    }

    private void SetButton(Button button, UnityAction buttonEvent, bool isActive)
    {
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(ClosePanel);
        if (buttonEvent != null)
        {
            button.onClick.AddListener(buttonEvent);
        }
        button.gameObject.SetActive(isActive);
    }

    private void ClosePanel()
    {
        modalPanelObject.SetActive(false);
    }
}
