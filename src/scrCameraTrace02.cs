/*
 * Follows TraceObject horizontally only, placing the camera 8 units left of it at floatFixedY
 * height and its own z. It runs in LateUpdate, so it moves after the target; a target assigned
 * after Start is picked up, and following begins the next frame.
 */
using UnityEngine;

public class scrCameraTrace02 : MonoBehaviour
{
    public GameObject TraceObject;
    public float floatFixedY;
    private Transform AT;

    private void Start()
    {
        if (TraceObject != null)
        {
            AT = TraceObject.transform;
        }
    }

    void LateUpdate()
    {
        if (AT == null)
        {
            if (TraceObject != null)
            {
                AT = TraceObject.transform;
            }
        }
        else
        {
            transform.position = new Vector3(AT.position.x - 8, floatFixedY, transform.position.z);
        }
    }
}
