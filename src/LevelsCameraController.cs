/*
 * Makes the camera rig follow the player: each frame it copies the tracked controller's position
 * and turns about the world up axis by its rotationAngle. On start it tweens the skybox tint and
 * exposure over one second to the entries picked by colorNdx / 2. HitShake and SetShake drive the
 * CameraShake by setting its duration and amount.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class LevelsCameraController : MonoBehaviour
{
    private Vector3 offset;

    public static LevelsCameraController instance;

    public LevelsPlayerController trackedObj;

    public CameraShake shaker;

    public Skybox skybox;
    public List<Color> bgColors;

    public List<float> bgExposures;

    float exposure;

    int colorNdx = 0; 

    private int materialIndex = -1;

    private float shakeInc;
    // Start is called before the first frame update
    void Start()
    {
        // colorNdx stays 0 in this class, so index 0 of both lists is used, and each list needs at
        // least one entry.
        skybox.material.DOColor(bgColors[colorNdx / 2] , "_Tint", 1f);
        skybox.material.DOFloat(bgExposures[colorNdx / 2], "_Exposure", 1f);
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        //get snake position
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
            // While SetShake(true) is called every frame the amount grows by 0.01 per second, for
            // example 0.03 after three seconds; SetShake(false) resets this growth and stops the
            // shake.
            shakeInc += 0.01f * Time.deltaTime;
            shaker.shakeAmount = shakeInc;
        }
        else
        {
            shakeInc = 0f;
            shaker.shakeDuration = 0f;

        }
    }
}
