/*
 * Test setup that publishes FieldSize to MatchUtil and mirrors the camera tuning values to the
 * opposite end of the field in GoHome. It then adds an MCamera0, copies each tuning field onto it
 * and initialises it with the player and ball.
 */
using UnityEngine;
using Game.Cameras;

public class TestCamera : MonoBehaviour
{
    public Transform player;
    public Transform ball;

    public Vector2 FieldSize = new Vector2(20f, 30f);

    MCamera0 camera0;

    // Use this for initialization
    void Start()
    {
        // GoHome reads MatchUtil.FieldSize, so that value must be set first.
        MatchUtil.FieldSize = FieldSize;
        // This must run before the copying, because it rewrites originPos, originR and the X/Z
        // limits.
        GoHome();

        camera0 = gameObject.AddComponent<MCamera0>();
        camera0.CameraRect = CameraRect;
        camera0.originPos = originPos;
        camera0.originR = originR;
        camera0.deltaX = deltaX;
        camera0.StartX = StartX;
        camera0.deltaZ = deltaZ;
        camera0.StartZ = StartZ;
        camera0.MinRZ = MinRZ;
        camera0.Za = Za;
        camera0.Zb = Zb;
        camera0.Xa = Xa;
        camera0.Xb = Xb;
        camera0.Zmax = Zmax;
        camera0.Zmin = Zmin;
        camera0.Xmax = Xmax;
        camera0.Xmin = Xmin;
        camera0.xspeed = xspeed;
        camera0.yspeed = yspeed;
        camera0.enableAdjustCameraY = enableAdjustCameraY;
        camera0.enableAdjustCameraR = enableAdjustCameraR;
        camera0.enableAdjustXZ = enableAdjustXZ;
        camera0.enableAdjust = enableAdjust;

        camera0.Init(player,ball);
    }

    public Rect CameraRect = new Rect(0.2f, 0.3f, 0.6f, 0.4f);

    public Vector3 originPos = new Vector3(16.5f, 9.5f, 38f);

    public Vector3 originR = new Vector3(30, 180, 0);

    public float deltaX = 0.15f;

    public float StartX = 5.0f;

    public float deltaZ = -0.3f;

    public float StartZ = 3.0f;

    public float MinRZ = 25.0f;

    public float Za = 1.5f;

    public float Zb = 0.3f;

    public float Xa = 0.5f;

    public float Xb = 0.5f;

    public float Zmax = 56;

    public float Zmin = 25;

    public float Xmax = 25;

    public float Xmin = 6;

    public float xspeed = 0.1f;

    public float yspeed = 0.1f;

    public bool  enableAdjustCameraY = true;

    public bool  enableAdjustCameraR = true;

    public bool  enableAdjustXZ = true;

    public bool  enableAdjust = true;

    void GoHome()
    {
        // Mirrors z about the field length: with FieldSize.y 30 and z 38, z becomes -8.
        originPos.z = MatchUtil.FieldSize.y - originPos.z;
        // Yaw turns half a circle, so 180 becomes 360.
        originR.y += 180;
        float oldZmin = Zmin;
        // The limits swap as well as mirror, so min stays below max: Zmin 25 and Zmax 56 on length
        // 30 become Zmin -26 and Zmax 5.
        Zmin = MatchUtil.FieldSize.y - Zmax;
        Zmax = MatchUtil.FieldSize.y - oldZmin;
        float oldXmin = Xmin;
        // A width of 20 with Xmin 6 and Xmax 25 gives Xmin -5 and Xmax 14.
        Xmin = MatchUtil.FieldSize.x - Xmax;
        Xmax = MatchUtil.FieldSize.x - oldXmin;
    }

    void Update()
    {
    }

    void OnGUI()
    {
    }
}
