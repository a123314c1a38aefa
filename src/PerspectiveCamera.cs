using UnityEngine;

/// <summary>
/// Widens the main camera's view as the player grows, and puts it back for a new round.
/// </summary>
public class PerspectiveCamera : MonoBehaviour
{
    private Camera cam;
    private float startFieldOfView;

    private void Awake()
    {
        cam = GetComponent<Camera>();
        startFieldOfView = cam.fieldOfView;
    }

    public void ZoomOut(float amount)
    {
        cam.fieldOfView += amount;
    }

    public void ResetZoom()
    {
        cam.fieldOfView = startFieldOfView;
    }
}
