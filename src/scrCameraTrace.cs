/*
 * Moves the camera each LateUpdate, after targets have moved, to sit 6 units above TraceObject
 * while keeping its own z. A target assigned after Start is picked up, and following begins the
 * next frame.
 */
using UnityEngine;

public class scrCameraTrace : MonoBehaviour
{
    public GameObject TraceObject;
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
            transform.position = new Vector3(AT.position.x, AT.position.y + 6, transform.position.z);
        }
    }
}
