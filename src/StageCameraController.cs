/*
 * Makes the camera follow a tracked player each frame, copying its position and its yaw about the
 * world up axis. At start it fades the skybox tint and exposure, and it drives a CameraShake
 * component for brief hit jolts or for a shake that grows while held.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class StageCameraController : MonoBehaviour
{
    public static StageCameraController instance;

    public StagePlayerController trackedObj;

    public CameraShake shaker;

    private Vector3 offset;

    public Skybox skybox;

    public List<Color> bgColors;
    public List<float> bgExposures;
    private float exposure;

    int colorNdx = 0;

    private int materialIndex = -1;

    private float shakeInc = 0;

    private void Start()
    {
        // colorNdx / 2 is integer division, so index 0 picks the first colour and exposure, each
        // tweened over one second.
        skybox.material.DOColor(bgColors[colorNdx / 2],"_Tint",1);
        skybox.material.DOFloat(bgExposures[colorNdx / 2], "_Exposure", 1);
        instance = this;
    }

    private void Update()
    {
        transform.position = trackedObj.transform.position;
        transform.localRotation = Quaternion.AngleAxis(trackedObj.rotationAngle, Vector3.up); 
    }

    public void HitShake()
    {
        shaker.shakeDuration = 0.2f;  
        shaker.shakeAmount = 0.2f;  
    }

    public void SetShake(bool isShaking)
    {
        if (isShaking)
        {
            shaker.shakeDuration = 0.1f;
            // Called every frame while shaking, the amount grows by 0.01 per second, reaching 0.02
            // after two seconds. Duration is re-armed to 0.1 on each call, so shaking stops
            // shortly after calls cease.
            shakeInc += 0.01f * Time.deltaTime;
            shaker.shakeAmount = shakeInc;
        }
        else
        {
            // Reset so the next held shake starts again from zero.
            shakeInc = 0;
           
            shaker.shakeDuration = 0;
        }
    }
}
