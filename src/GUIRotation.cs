using UnityEngine;

public class GUIRotation : MonoBehaviour 
{
	public float speed = 1.0f;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Turns speed degrees per frame, so the rate follows the frame rate.
		transform.Rotate(0, 0, speed);
	}
}
