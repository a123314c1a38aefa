using UnityEngine;

/// <summary>
/// Keeps the camera behind and above its target, easing toward that spot every frame so it trails
/// the target's moves. The scene sets target; Player moves it to its eater and back.
/// </summary>
public class SmoothFollow : MonoBehaviour
{
    public Transform target;
    public float distance = 10.0f;
    public float height = 5.0f;
    public float damping = 3.0f;

    private float startDistance;
    private float startHeight;

    private void Awake()
    {
        startDistance = distance;
        startHeight = height;
    }

    private void LateUpdate()
    {
        // The offset is in world space, so the view does not turn with the target.
        Vector3 wantedPosition = target.position + new Vector3(0.0f, height, -distance);
        transform.position = Vector3.Lerp(transform.position, wantedPosition, damping * Time.deltaTime);
        transform.LookAt(target, Vector3.up);
    }

    /// <summary>
    /// Moves the camera further back and up by amount, so a bigger target still fits.
    /// </summary>
    public void ZoomOut(float amount)
    {
        distance += amount;
        height += amount;
    }

    public void ResetZoom()
    {
        distance = startDistance;
        height = startHeight;
    }
}
