/*
 * Builds a ReplayCameraController on the scene object named ReplayCamera, initialises it with the
 * player and ball, disables everything, and ticks it every frame.
 */
using UnityEngine;
using Game.Cameras;

public class TestReplayCamera : MonoBehaviour
{

    ReplayCameraController replayController;

    public Transform player;
    public Transform ball;

    void Start()
    {
        replayController = new ReplayCameraController(GameObject.Find("ReplayCamera").transform);

        replayController.Init(player, ball);

        replayController.DisableAll();
        
    }

    void Update()
    {
        replayController.Update();

    }
}
