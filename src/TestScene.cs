/*
 * Requests a 30 fps target frame rate when the scene starts.
 */
using UnityEngine;

public class TestScene : MonoBehaviour
{

    void Start()
    {
        Application.targetFrameRate = 30;
    }
	
    void Update()
    {
		
    }
}
