using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class scrPreCreatureStat : MonoBehaviour {
    public GameObject goTraceObject = null;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void LateUpdate () {
        if(goTraceObject != null) {
            Vector2 pos = (Vector2)Camera.main.WorldToScreenPoint(goTraceObject.transform.position);

            // The label sits 110 screen pixels above the traced object's position.
            pos.y = pos.y + 110;

            transform.position = pos;
        }
    }
}
