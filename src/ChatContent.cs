/*
 * Unity component holding the Text labels for one chat entry's id, content and time.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatContent : MonoBehaviour {
	public Text txtChatId;
	public Text txtChatContent;
	public Text txtChatTime;
}
