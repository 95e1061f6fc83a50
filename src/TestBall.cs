/*
 * Steps a ball each frame. BallPhysics predicts the next position and velocity over the frame
 * time. The straight segment from the current position is then tested against each pitch collision
 * plane. On the first hit, the ball is placed one radius off the plane along its normal, and its
 * velocity bounces.
 */
using UnityEngine;
using RennoTro;

public class TestBall : MonoBehaviour
{
    float radius = 0.2f;

    public Vector3 startPos;
    public Vector3 startVelocity;

    public float futureTime;

    MatchContextData contextData;

    // Use this for initialization
    void Start()
    {
        
        startVelocity = new Vector3(150, 5, 0);

        contextData = new MatchContextData();
        contextData.initPitchCollision();
    }

    // Update is called once per frame
    void Update()
    {
        //parabola
        startPos = transform.position;

        Vector3 endPosition;
        Vector3 endVelocity;
        Singleton<BallPhysics>.Instance.PredictBallState(startPos, startVelocity, Time.deltaTime,out endPosition,out endVelocity);

        Vector3 currentPos = transform.position;

        Vector3 outPos,outNormal;
        float outFrication;
        bool result = false;
        foreach (CollisionPlane plane in contextData.pitchCollision)
        {
            plane.IsCollided(currentPos, endPosition, out outPos, out outNormal,out outFrication, out result);
            if (result)
            {
                endPosition = outPos + outNormal * radius;
                // Reflection keeps the speed, and the friction factor then scales it: speed 10
                // with factor 0.8 leaves 8.
                endVelocity = GetReflectedVector(endVelocity, outNormal).normalized * endVelocity.magnitude * outFrication;
                Debuger.Log("collided...");
                break;
            }
        }

        transform.position = endPosition;
        startVelocity = endVelocity;
    }

    Vector3 GetReflectedVector(Vector3 v, Vector3 n)
    {
        Vector3 d = n.normalized;
        // Computes v − 2(d·v)d; v (1,−1,0) against normal (0,1,0) gives (1,1,0).
        return v - d * (2 * Vector3.Dot(d, v));
    }

    void OnGUI()
    {
    }
}
