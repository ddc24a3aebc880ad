using UnityEngine;

public class FollowMouse : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Hides the system cursor each frame; this object is drawn in its place.
        Cursor.visible = false;
        transform.position = Input.mousePosition;
    }
}
