using UnityEngine;

public class CameraFloater : MonoBehaviour {

	float zRot;
	float velocity;
	public static CameraFloater instance;
	/// <summary>
	/// Default pitch in degrees; replaced through SetDownRot.
	/// </summary>
	float downRot = 37.6f;

	// Use this for initialization
	void Start () {
	}
	
	public void SetDownRot(float f){
		downRot = f;
	}
    
	// Update is called once per frame
	void Update () {
		// The running scene's ball: a destroyed controller compares equal to null.
		int movementCode = PlayerController.MovementCode;
		if(StagePlayerController.instance != null)
			movementCode = StagePlayerController.MovementCode;
		else if(LevelsPlayerController.instance != null)
			movementCode = LevelsPlayerController.MovementCode;
		// Code 1 banks to +6 degrees, code 2 to -6, anything else levels out, each smoothed over
		// about 0.1 s.
		if(movementCode == 1){
			zRot = Mathf.SmoothDamp(zRot, 6f, ref velocity, 0.1f);
		}else if(movementCode == 2){
			zRot = Mathf.SmoothDamp(zRot, -6f, ref velocity, 0.1f);
		}else
			zRot = Mathf.SmoothDamp(zRot, 0f, ref velocity, 0.1f);
			
            this.transform.localRotation = Quaternion.Euler(downRot, 0f, zRot);
	}
}
