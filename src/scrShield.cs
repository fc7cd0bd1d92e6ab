using UnityEngine;

public class scrShield : MonoBehaviour
{
    public float floatDef;
    public float floatHp=1;
    public GameObject goTraceObject;


    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (goTraceObject != null)
        {
            // Follows the traced object in x and y only, keeping the shield's own z depth.
            transform.position = new Vector3(goTraceObject.transform.position.x, goTraceObject.transform.position.y, transform.position.z);
        }
    }
}
