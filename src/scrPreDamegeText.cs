/*
 * Floating damage label: Start fixes speed at 120 and records the start position, Update moves it
 * up 120 units per second, and LateUpdate destroys it after 1.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class scrPreDamegeText : MonoBehaviour {
    public Color ColorTextcolor;
    private Vector2 vector2Start;
    public float speed = 0f;

    public string strDamegeTxt;
    private float floatTime = 0f;

    // Use this for initialization
    void Start() {
        speed = 120;

        vector2Start = transform.position;
    }

    // Update is called once per frame
    void Update() {
        transform.Translate(Vector2.up * speed * Time.deltaTime);
    }

    private void LateUpdate() {
        floatTime += Time.deltaTime;
        if(floatTime > 1.5f) {
            Destroy(gameObject);
        }
    }
}
