/*
 * Makes the attached UITexture display what mCamera renders: the camera clears to BackColor,
 * transparent black by default, and draws into a screen-sized render texture that the UITexture
 * shows.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class CameraUITexture : MonoBehaviour
{
    public Camera mCamera;
    private UITexture texture;
    public Color BackColor = new Color(0, 0, 0, 0);

    void Start()
    {
        texture = GetComponent<UITexture>();
        if (mCamera == null)
            return;
        mCamera.clearFlags = CameraClearFlags.SolidColor;
        mCamera.backgroundColor = BackColor;
        RenderTexture renderT = new RenderTexture(Screen.width, Screen.height, 24);
        mCamera.targetTexture = renderT;
        texture.mainTexture = renderT;
    }

    public void SetCamera(Camera camera)
    {
        mCamera = camera;
        // Rerunning Start creates another render texture on every call.
        Start();
    }
}
