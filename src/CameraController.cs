/*
 * Keeps the camera rig on the tracked player's position and yaw, drives a shake component, and
 * tweens the skybox tint and exposure. Callers queue zone boundaries with AddBoundary. When
 * road-color testing is on, Update consumes them one at a time as the player falls below each, and
 * the fever methods swap the tint in and back.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class CameraController : MonoBehaviour {

	public PlayerController trackedObj;
	public static CameraController instance;
	public CameraShake shaker;
	private Vector3 offset;
	public Skybox skybox;
	List<float> zoneBoundaryYs;
	List<int> zoneColorIndices;
	float exposure;
    public List<Color> bgColors;
    public List<float> bgExposures;
    public Color feverColor;
    /// <summary>
    /// Starts at -1 so the first boundary gets index 0.
    /// </summary>
    int materialIndex = -1;
    float shakeInc;

    int colorNdx;
    // Use this for initialization
    void Awake()
    {
        zoneBoundaryYs = new List<float>();
        zoneColorIndices = new List<int>();
        instance = this;
    }
	void Start () {
		instance = this;
		if (!ABTestManager.TestingRoadColors) {
			skybox.material.DOColor (bgColors [0], "_Tint", 1f);
			skybox.material.DOFloat (bgExposures [0], "_Exposure", 1f);

		}
        
	}

    public void SetShake(bool isShaking)
    {
        if(isShaking)
        {
            shaker.shakeDuration = 0.1f;
            // Amplitude grows by 0.01 per second while this is called each frame, and the 0.1
            // duration keeps the shake alive between calls.
            shakeInc += 0.01f * Time.deltaTime;
            shaker.shakeAmount = shakeInc;
        }
        else
        {
            shakeInc = 0;
            shaker.shakeDuration = 0;
        }
    }

	// Update is called once per frame
	void Update () {
						transform.position = trackedObj.transform.position;
                        this.transform.localRotation = Quaternion.AngleAxis(trackedObj.rotationAngle, Vector3.up);

		if (ABTestManager.TestingRoadColors) {
			RenderSettings.skybox.SetFloat ("_Exposure", exposure);
			if (zoneBoundaryYs.Count > 0) {
								// Only the front boundary is checked, and none are consumed while
								// fever mode is on.
								if (PlayerController.instance.transform.position.y < zoneBoundaryYs [0] && !FeverManager.Instance.feverModeOn) {
										zoneBoundaryYs.RemoveAt (0);
										colorNdx = zoneColorIndices [0];
										zoneColorIndices.RemoveAt (0);

										// Each color covers two consecutive zones, so index 3
										// selects bgColors[1].
										skybox.material.DOColor (bgColors [colorNdx / 2], "_Tint", 1f);
										skybox.material.DOFloat (bgExposures [colorNdx / 2], "_Exposure", 1f);
								}
						}
		}
	}

    public void FeverBackground()
    {
        skybox.material.DOColor(feverColor, "_Tint", 1f);
    }
    public void DefaultBackground()
    {
        skybox.material.DOColor(bgColors[colorNdx / 2], "_Tint", 1f);
        skybox.material.DOFloat(bgExposures[colorNdx / 2], "_Exposure", 1f);
    }

	public void AddBoundary(float boundY){
		materialIndex++;
		if(bgColors.Count > 0)
			materialIndex %= (bgColors.Count*2);
		zoneBoundaryYs.Add (boundY);
		zoneColorIndices.Add (materialIndex);
	}

    public void HitShake()
    {
        shaker.shakeDuration = 0.2f;
        shaker.shakeAmount = 0.2f;
    }
}
