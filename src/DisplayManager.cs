/*
 * Shows a message in a UI Text and hides it displayTime seconds later, through one shared instance
 * that Instance() finds in the scene or creates. Each new message cancels the pending hide and
 * restarts the timer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DisplayManager : MonoBehaviour
{
    public Text displayText;
    public float displayTime = 3.0f;

    private Coroutine hideMessage;

    private static DisplayManager displayManager;

    public static DisplayManager Instance()
    {
        // Unity's overloaded bool test also treats a destroyed instance as missing, so it is
        // looked up again.
        if (!displayManager)
        {
            displayManager = FindObjectOfType<DisplayManager>();
            if (!displayManager)
            {
                displayManager = new GameObject("DisplayManager").AddComponent<DisplayManager>();
            }
        }

        return displayManager;
    }

    private void Awake()
    {
        displayText.gameObject.SetActive(false);
    }

    //잠깐 보여주고 몇 초 뒤에 스스로 숨는 메시지
    public void DisplayMessage(string message)
    {
        displayText.text = message;
        displayText.gameObject.SetActive(true);

        if (hideMessage != null)
        {
            StopCoroutine(hideMessage);
        }
        hideMessage = StartCoroutine(HideMessage());
    }

    private IEnumerator HideMessage()
    {
        yield return new WaitForSeconds(displayTime);
        displayText.gameObject.SetActive(false);
    }
}
