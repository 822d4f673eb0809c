/*
 * Moves the endless-mode ball on each physics step. It rolls forward along rotationAngle and hugs
 * any "spline" layer road found within 0.6 below it; otherwise it falls while a death clock runs,
 * and Kill calls GameManager.MakeGameOver when the clock runs out. A landing after more than ten
 * counted falling steps is a skip, and a sharp turn at that landing starts a DOTween hop that
 * lifts the ball and swings its heading while the velocity is held at zero. Screen halves or arrow
 * keys change rotationAngle, which Autopilot also reads. ValidateAndMoveToLastSafeLocation parks
 * the ball over the road for a continue until StartGame runs again.
 */
using DG.Tweening;
using Dreamteck.Splines;
using UnityEngine;

/// <summary>
/// Endless mode's ball (PlayScene), the counterpart of StagePlayerController without the stage
/// win and the boost.
/// </summary>
public class PlayerController : MonoBehaviour {
    public static PlayerController instance;

    /// <summary>
    /// 0 none, 1 left, 2 right, as in StagePlayerController.
    /// </summary>
    public static int MovementCode;

    /// <summary>
    /// Heading in degrees about the up axis, with 0 facing +z; the modulo at the end of FixedUpdate
    /// keeps it within -360..360.
    /// </summary>
    public float rotationAngle = 0;
    public GameObject playerSphere;
    public ParticleSystem leftSkid;
    public ParticleSystem rightSkid;
    public ParticleSystem landingSparks;
    public ParticleSystem flyingSparks;
    public GameObject fakeShadow;
    public RingAnimate ring;

    private Rigidbody rb;
    /// <summary>
    /// Time of the last ground contact, hop end or StartGame; the death clock measures from it.
    /// </summary>
    private float fallOffTime;
    private bool isAlive = false;
    /// <summary>
    /// Scales forward speed, turn rate, rolling spin and death-clock time: 0.9 in the easy cohort,
    /// 1.12 in the hard one, otherwise 1.
    /// </summary>
    private float difficultyScale = 1;
    private float turnSpeed = 1.85f;
    private float forwardSpeed = 18;
    /// <summary>
    /// Scaled seconds of falling below lowestYAfterSkip before Kill; 5.5 in the easier-skips
    /// cohort.
    /// </summary>
    private float timeToDeath = 5f;
    private bool shouldVibrate = true;
    private bool hitGlass = false;
    private int hitCheckpointNum;
    /// <summary>
    /// Physics steps counted since a glass contact, which delay the score.
    /// </summary>
    private int hitFrames = 0;
    private bool shadowMinSnapRange = false;
    /// <summary>
    /// Height of the last skip landing. It starts at 0, so until the first skip the death clock
    /// only runs below y 0.
    /// </summary>
    private float lowestYAfterSkip = 0;
    private Vector3 lastTouchLocation;
    /// <summary>
    /// Falling steps counted below lowestYAfterSkip. It is 0 while grounded and -20 when a hop
    /// begins, so a skip right after a hop needs 31 counted steps.
    /// </summary>
    private int wasGrounded = 0;
    private bool isHopping = false;
    /// <summary>
    /// False until the shadow cast first finds a road; until then the ball neither moves nor dies.
    /// </summary>
    private bool doesWorldExistYet = false;
    private Vector3 restartLocation;
    /// <summary>
    /// While set, FixedUpdate pins the ball to restartLocation on every step.
    /// </summary>
    private bool restartPaused = false;

    void Awake() {
        instance = this;
    }

    void Start() {
        rb = GetComponent<Rigidbody>();
        rb.useGravity = false;

        playerSphere.transform.position = transform.position;

        if (ABTestManager.TestingEasy) {
            difficultyScale = 0.9f;
        } else if (ABTestManager.TestingHard) {
            difficultyScale = 1.12f;
        }
        if (ABTestManager.TestingEasierSkips) {
            timeToDeath = 5.5f;
        }
    }

    public void StartGame() {
        isAlive = true;
        // Resetting fallOffTime gives a continued run a fresh death clock.
        fallOffTime = Time.time;
        restartPaused = false;
        // Haptics fire only when enabled in settings and supported by the device.
        shouldVibrate = DataManager.HapticOn() && HapticManager.IsHapticSupported();
    }

    private void Update() {
        // The visible sphere is a separate object that follows this body.
        playerSphere.transform.position = transform.position;
    }

    private void LateUpdate() {
        Vector3 lookVector = Quaternion.AngleAxis(rotationAngle, Vector3.up) * Vector3.forward;
        // Close to the road, the shadow sits 0.3 behind the ball along its heading; otherwise
        // FixedUpdate's placement stands.
        if (shadowMinSnapRange) {
            fakeShadow.transform.position = transform.position - lookVector * 0.3f;
        }
    }

    /// <summary>
    /// Replaces the sphere with the current ball at the same position.
    /// </summary>
    public void UpdateSkin() {
        GameObject newSphere = Instantiate(ChallengeManager.GetCurrentBallPrefab());
        newSphere.transform.position = playerSphere.transform.position;
        Destroy(playerSphere);
        playerSphere = newSphere;

        if (!ChallengeManager.IsCurrentBallPremium()) {
            playerSphere.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", ChallengeManager.GetCurrentBall().GetTexture("_MainTex"));
        }
    }

    private void Kill() {
        // MakeGameOver runs once until StartGame sets isAlive again.
        if (!isAlive) { return; }
        isAlive = false;
        GameManager.instance.MakeGameOver();
        print("kill");
    }

    private void OnCollisionEnter(Collision collision) {
        if (collision.other.tag == "BreakableGlass") {
            CameraController.instance.HitShake();

            // The gate's number becomes the score a few physics steps later, as in stages.
            hitCheckpointNum = collision.gameObject.GetComponent<Checkpoint>().number;
            hitGlass = true;
            // Hides the renderers of the gate and all its children; the objects themselves stay.
            var childPieces = collision.gameObject.transform.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < childPieces.Length; i++) {
                childPieces[i].enabled = false;
            }
            ring.Animate();
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (other.tag == "Currency") {
            // Removes the coin's collider so it cannot be collected twice while it animates.
            Destroy(other);
            other.GetComponent<CurrencySpin>().PickupAnimate();

            GameManager.instance.AddCurrencyPickup(1);
        }
    }

    private void HopOnBegin() {
        isHopping = true;
        wasGrounded = -20;
    }

    private void HopOnEnd() {
        isHopping = false;
        // A hop's end restarts the death clock, like a landing does.
        fallOffTime = Time.time;
    }

    private void FixedUpdate() {
        // Casts 5 units down and lowers the shadow by the hit distance less 0.4. A hit within 0.6
        // lets LateUpdate snap the shadow behind the ball.
        if (Physics.SphereCast(transform.position, 0.5f, Vector3.down, out RaycastHit outHitBelow, 5, LayerMask.GetMask("spline"))) {
            fakeShadow.transform.position = transform.position - Vector3.up * (outHitBelow.distance - 0.4f);
            shadowMinSnapRange = outHitBelow.distance < 0.6f;
            doesWorldExistYet = true;
        } else {
            shadowMinSnapRange = false;
        }

        if (restartPaused) {
            // Holds the ball at the respawn point until StartGame clears restartPaused.
            transform.position = restartLocation;
        }

        float fallingVectorScalar = -10 * difficultyScale;

        if (isAlive && doesWorldExistYet) {
            // Horizontal velocity of 18 × difficultyScale units per second along the heading; for
            // example, heading 90 moves along +x.
            Vector3 lookVector = Quaternion.AngleAxis(rotationAngle, Vector3.up) * Vector3.forward * difficultyScale * forwardSpeed;

            // The 0.6 reach is the grounded test, which is shorter than the 5-unit shadow cast.
            bool hitSpline = Physics.SphereCast(transform.position, 0.5f, Vector3.down, out RaycastHit outHit, 0.6f, LayerMask.GetMask("spline"));
            if (hitSpline) {
                var groundedEmission = flyingSparks.emission;
                groundedEmission.rateOverTime = 0;
                lastTouchLocation = transform.position;
                CameraController.instance.SetShake(false);

                // More than 10 falling steps below the last landing height makes this landing a
                // skip onto another track.
                if (wasGrounded > 10) {
                    landingSparks.Emit(30);
                    ChallengeManager.Skipped();
                    FeverManager.Instance.IncPoints(1);

                    if (shouldVibrate) {
                        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
                    }

                    SplineComputer spline = outHit.collider.gameObject.GetComponent<SplineComputer>();
                    double projection = spline.Project(outHit.point, 3);
                    float hopAngle;
                    // Near the spline's end a step of 0.006 would run past 1, so the yaw of the
                    // hit normal is used instead. Otherwise the heading runs from the landing
                    // point to a point 0.006 further along the spline.
                    if (projection > 0.994) {
                        hopAngle = Quaternion.LookRotation(outHit.normal).eulerAngles.y;
                    } else {
                        hopAngle = Quaternion.LookRotation(spline.EvaluatePosition(projection + 0.006) - spline.EvaluatePosition(projection)).eulerAngles.y;
                    }

                    // Wraps the turn into -180..180 so the hop takes the shorter way round.
                    float angleToTween = (hopAngle - rotationAngle) % 360;
                    // For example, hopAngle 350 with rotationAngle 10 gives 340, which folds to
                    // -20: a small turn with no hop.
                    if (angleToTween > 180) { angleToTween -= 360; }
                    else if (angleToTween < -180) { angleToTween += 360; }

                    // Only turns sharper than 60 degrees get the lifted hop.
                    if (Mathf.Abs(angleToTween) > 60) {
                        HopOnBegin();
                        // The heading tween and the 2-unit lift both last 0.5 s, and HopOnEnd
                        // clears isHopping when the heading tween completes.
                        DOTween.To(() => rotationAngle, x => rotationAngle = x, rotationAngle + angleToTween, 0.5f)
                            .OnComplete(() => HopOnEnd());
                        transform.DOMove(transform.position + Vector3.up * 2.0f, 0.5f).SetEase(Ease.OutCubic);
                    }
                    // Recorded before the snap below, so it is the height at which the ball
                    // touched the road.
                    lowestYAfterSkip = transform.position.y;
                }
                wasGrounded = 0;
                // Pulls the ball down to sit 0.3 above the hit distance, so it hugs the track.
                transform.position += Vector3.down * (outHit.distance - 0.3f);
                fallOffTime = Time.time;
                GameManager.instance.deathPercent = 0;
                // A small downward speed on the road, against -20 in the air.
                fallingVectorScalar = -2;

                // A ray 0.4 to either side that finds nothing below means the ball rides that
                // edge: skid particles and grinding.
                if (!isHopping && !Physics.Raycast(transform.position + Quaternion.AngleAxis(rotationAngle - 90, Vector3.up) * Vector3.forward * 0.4f, Vector3.down)) {
                    leftSkid.Emit(4);
                    // Each open edge counts separately, so riding a strip narrower than 0.8 counts
                    // grind time twice per step.
                    ChallengeManager.GrindDistance(Time.fixedDeltaTime);
                }
                if (!isHopping && !Physics.Raycast(transform.position + Quaternion.AngleAxis(rotationAngle + 90, Vector3.up) * Vector3.forward * 0.4f, Vector3.down)) {
                    rightSkid.Emit(4);
                    ChallengeManager.GrindDistance(Time.fixedDeltaTime);
                }
            } else if (!isHopping) {
                // Airborne outside a hop, the ball falls at 20 units per second.
                fallingVectorScalar = -20;

                // The death clock only runs below the height of the last skip landing.
                if (transform.position.y < lowestYAfterSkip) {
                    wasGrounded++;
                    // For example, at scale 1.12, 2 real seconds count as 2.24: deathPercent is
                    // 0.448, the camera shakes from 1.25, and Kill comes after about 4.46 real
                    // seconds.
                    float timeToCheck = (Time.time - fallOffTime) * difficultyScale;
                    GameManager.instance.deathPercent = timeToCheck / timeToDeath;

                    if (timeToCheck >= 1.25f) {
                        CameraController.instance.SetShake(true);
                    }
                    if (timeToCheck >= timeToDeath) {
                        Kill();
                    }
                }
                if (wasGrounded > 40 && !restartPaused) {
                    var emission = flyingSparks.emission;
                    // The spark rate grows by 1 per step past 40 counted steps, capped at 120.
                    emission.rateOverTime = Mathf.Min(wasGrounded - 40, 120);
                }
            }

            if (!isHopping) {
                rb.velocity = new Vector3(lookVector.x, fallingVectorScalar, lookVector.z);
                // While the counter is 0, which includes flying above lowestYAfterSkip, the sphere
                // spins 15 degrees per step and rolled distance is counted; otherwise it spins 5
                // degrees.
                if (wasGrounded == 0) {
                    playerSphere.transform.localRotation = Quaternion.AngleAxis(-15 * difficultyScale, Vector3.Cross(lookVector, Vector3.up)) * playerSphere.transform.localRotation;
                    ChallengeManager.RollDistance(Time.fixedDeltaTime * difficultyScale);
                } else {
                    playerSphere.transform.localRotation = Quaternion.AngleAxis(-5 * difficultyScale, Vector3.Cross(lookVector, Vector3.up)) * playerSphere.transform.localRotation;
                }
            } else {
                // Zero velocity during a hop leaves movement to the position tween.
                rb.velocity = Vector3.zero;
            }

            // The left half of the screen or the left arrow turns left, the right ones right.
            if (Input.GetMouseButton(0)) {
                if (Input.mousePosition.x < Screen.width / 2) {
                    rotationAngle -= turnSpeed * difficultyScale;
                    MovementCode = 1;
                } else {
                    rotationAngle += turnSpeed * difficultyScale;
                    MovementCode = 2;
                }
            } else {
                MovementCode = 0;
            }
            // The arrow keys are read after the mouse, so they overwrite MovementCode and add
            // their turn to the mouse's: 1.85 degrees per step at scale 1, or double with both
            // pressed the same way.
            if (Input.GetKey(KeyCode.LeftArrow)) {
                rotationAngle -= turnSpeed * difficultyScale;
                MovementCode = 1;
            } else if (Input.GetKey(KeyCode.RightArrow)) {
                rotationAngle += turnSpeed * difficultyScale;
                MovementCode = 2;
            }

            // The smashed gate's number is scored on the fourth physics step after the contact.
            if (hitGlass && hitFrames > 2) {
                GameManager.instance.SetScore(hitCheckpointNum);
                if (shouldVibrate) {
                    iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
                }
                ChallengeManager.GlassHit(hitCheckpointNum);
                hitGlass = false;
                hitFrames = 0;
            } else if (hitGlass) {
                // hitFrames grows by one each step until it passes 2; the score then lands on the
                // fourth step.
                hitFrames++;
            }
        }

        // C#'s % keeps the sign, so -370 becomes -10, not 350.
        rotationAngle %= 360;

        // Syncs the sphere after the body moves, as well as in Update.
        playerSphere.transform.position = transform.position;
    }

    /// <summary>
    /// Puts the ball 4 units above the road under its last grounded spot, facing along the road.
    /// False when no road lies beneath that spot.
    /// </summary>
    public bool ValidateAndMoveToLastSafeLocation() {
        // The cast starts 1 unit above the last grounded spot and reaches 5 units down.
        if (Physics.SphereCast(lastTouchLocation + Vector3.up, 0.5f, Vector3.down, out RaycastHit belowLastHit, 5, LayerMask.GetMask("spline"))) {
            SplineComputer spline = belowLastHit.collider.gameObject.GetComponent<SplineComputer>();

            double projection = spline.Project(belowLastHit.point, 3);
            // Near the spline's end the 0.03 step would pass 1, so the hit normal's yaw is used;
            // otherwise the heading follows the spline over a step of 0.03.
            if (projection > 0.969) {
                rotationAngle = Quaternion.LookRotation(belowLastHit.normal).eulerAngles.y;
            } else {
                rotationAngle = Quaternion.LookRotation(spline.EvaluatePosition(projection + 0.03) - spline.EvaluatePosition(projection)).eulerAngles.y;
            }

            rb.velocity = Vector3.zero;
            // 4 units above the road point. restartPaused keeps the ball there until StartGame,
            // which GameManager.ContinueGame calls.
            restartLocation = spline.EvaluatePosition(projection) + Vector3.up * 4;
            transform.position = restartLocation;
            restartPaused = true;

            var emission = flyingSparks.emission;
            emission.rateOverTime = 0;
            return true;
        } else {
            MonoBehaviour.print("FAILED TO REPLACE PLAYER");
            // With false, GameManager.MakeGameOver ends the run instead of offering a continue.
            return false;
        }
    }
}
