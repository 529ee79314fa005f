using UnityEngine;

/// <summary>
/// Pans the room camera sideways while the pointer stays down after a press on the background, within
/// ±clampEdge.
/// </summary>
public class PanCamera : MonoBehaviour
{
    public float clampEdge = 8f;

    bool panning;
    float pressX;
    float cameraX;

    public void startPanCam()
    {
        panning = true;
        pressX = Input.mousePosition.x;
        cameraX = transform.localPosition.x;
    }

    void Update()
    {
        if (!panning)
        {
            return;
        }
        if (!Input.GetMouseButton(0))
        {
            panning = false;
            return;
        }
        Camera cam = GetComponent<Camera>();
        float worldPerPixel = (cam.ViewportToWorldPoint(Vector3.right).x - cam.ViewportToWorldPoint(Vector3.zero).x) / cam.pixelWidth;
        Vector3 position = transform.localPosition;
        position.x = Mathf.Clamp(cameraX - (Input.mousePosition.x - pressX) * worldPerPixel, -clampEdge, clampEdge);
        transform.localPosition = position;
    }
}
