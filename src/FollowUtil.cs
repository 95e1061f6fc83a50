using UnityEngine;

public class FollowUtil : MonoBehaviour {
    public Transform Target;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        if (Target == null)
            return;
        // Copies world position and facing each frame, but not scale.
        transform.position = Target.position;
        transform.forward = Target.forward;
	}
}
