/*
 * On-screen touch joystick: a touch beginning on touchArea shows the stick, places bg under it and
 * tracks that finger. While held, cube follows the finger on a plane through the root; Move mode
 * drags bg along beyond radius, Clamp mode holds cube at radius. When the finger lifts, cube
 * recentres and the stick hides. GetDir turns the bg-to-cube offset into a direction.
 */
using UnityEngine;

public class VirtualStick : MonoBehaviour
{
    public enum ExtentMode
    {
        Move,
        Clamp
    };
    public ExtentMode extentMode = ExtentMode.Move;
    public Transform cube;
    public Transform bg;
    public Camera camera;
    Vector3 startPosition;
    public float radius = 2.0f;
    /// <summary>
    /// Offsets shorter than this make GetDir return zero.
    /// </summary>
    public float deadZone = 0.25f;
    public bool clampToStraights = true;
    public float clampDot = 0.8f;
    int fingerId;
    bool hasTouch;
    public GameObject touchArea;

    void OnEnable()
    {
        // HitTest reads the camera from this GUIManager, so the stick must sit under a root that
        // has one.
        guiManager = transform.root.GetComponent<GUIManager>();
    }
    Vector3 GetWorldPosition(Vector3 position)
    {
        Ray screenRay = camera.ScreenPointToRay(position);
        // Projects a screen point onto the plane facing z through the root, so results share the
        // root's z.
        Plane plane = new Plane(Vector3.forward, transform.root.position);
        float distance;
        plane.Raycast(screenRay, out distance);
        Vector3 worldPosition = screenRay.GetPoint(distance);
        return worldPosition;
    }

    public Vector3 GetDir()
    {
        // The same local offset that Update limits to radius.
        Vector3 dir = cube.localPosition - bg.localPosition;
        // An offset shorter than the dead zone gives no direction; a longer one is normalised.
        if (dir.magnitude < deadZone)
        {
            return Vector3.zero;
        }
        dir.Normalize();
        // With clampToStraights set, within about 37 degrees of an axis (dot above 0.8) the axis
        // is returned.
        if (!clampToStraights) return dir;
        if (Vector3.Dot(dir, Vector3.up) > clampDot)
        {
            return Vector3.up;
        }
        if (Vector3.Dot(dir, Vector3.down) > clampDot)
        {
            return Vector3.down;
        }
        if (Vector3.Dot(dir, Vector3.right) > clampDot)
        {
            return Vector3.right;
        }
        if (Vector3.Dot(dir, Vector3.left) > clampDot)
        {
            return Vector3.left;
        }
        return dir;
    }

    public void Toggle(bool on)
    {
        // Only children are switched, so this component keeps running and can catch the next touch
        // while the stick is hidden.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActiveRecursively(on);
        }
    }

    // Helper function for getting the touch with fingerId from Input.touches.
    Touch GetTouchByFingerId(int fingerId)
    {
        foreach (Touch touch in Input.touches)
        {
            if (touch.fingerId == fingerId)
            {
                return touch;
            }
        }
        // A default Touch is returned when the finger is absent; Update compares its fingerId
        // before using it.
        return new Touch();
    }
    bool HitTest(GameObject gameObject, Vector3 pos)
    {
        // Rays are cast from the GUI manager's camera here, while GetWorldPosition uses the camera
        // field.
        Camera cam = guiManager.camera;
        Ray ray = cam.ScreenPointToRay(pos);
        RaycastHit hit;
        if (gameObject.collider.Raycast(ray, out hit, Mathf.Infinity))
        {
            return true;
        }
        return false;
    }

    // Update is called once per frame.
    void Update()
    {
        if (hasTouch == true)
        {
            Touch touch = GetTouchByFingerId(fingerId);
            if (touch.fingerId == fingerId)
            {
                Debug.LogWarning("touch.position: + " + touch.position);
                // Update cube's position if there is a touch.
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    hasTouch = false;
                    // Recentring cube makes GetDir return zero once the finger lifts.
                    cube.localPosition = bg.localPosition;
                }
                else
                {
                    cube.position = GetWorldPosition(touch.position);

                    Vector3 offset = cube.localPosition - bg.localPosition;

                    switch (extentMode)
                    {
                        
                        case ExtentMode.Move:
                            // Move mode drags bg behind the finger: with radius 2 and cube 3 units
                            // right of bg, bg moves 1 unit toward cube, ending 2 units left of it.
                            if (offset.magnitude > radius)
                            {
                                Vector3 dir = bg.localPosition - cube.localPosition;
                                bg.localPosition = cube.localPosition + dir.normalized * radius;

                            }
                            break;
                        case ExtentMode.Clamp:
                            if (offset.magnitude > radius)
                            {
                                // Clamp mode keeps bg fixed and pins cube to the circle: offset
                                // (3,0,0) with radius 2 puts cube at bg plus (2,0,0).
                                cube.localPosition = bg.localPosition + (offset.normalized * radius);
                            }
                            break;
                    }
                }
            }
            if (hasTouch == false)
            {
                hasTouch = false;
                Toggle(false);
            }

        }
        else
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                // Only a touch starting this frame on touchArea begins tracking; touches already
                // held elsewhere are ignored.
                if (touch.phase == TouchPhase.Began)
                {
                    if (HitTest(touchArea, touch.position) == true)
                    {

                        Debug.LogWarning("touch began");
                        Toggle(true);
                        hasTouch = true;
                        fingerId = touch.fingerId;
                        startPosition = GetWorldPosition(touch.position);
                        bg.position = startPosition;
                    }
                }
            }
        }
    }
    GUIManager guiManager;
}
