using UnityEngine;

public class Rotator : MonoBehaviour {
	public bool rotate;
	public float rotationSpeed = 2f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if(rotate){
			// Speed is degrees per physics step, so it follows the fixed timestep.
			transform.Rotate(Vector3.forward * rotationSpeed);
		}
	}
}
