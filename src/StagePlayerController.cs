/*
 * Drives a ball that rolls over spline tracks, with its movement, landings, airtime death, scoring
 * and boost all run from FixedUpdate. Each physics step sphere-casts down onto the "spline" layer
 * to find ground, then sets velocity from rotationAngle and difficultyScale. After a long fall it
 * takes the new heading from the spline tangent and tweens rotationAngle toward it, hopping when
 * the turn is large. Collision and trigger callbacks only set flags such as hitGlass and
 * detectedCollision, which FixedUpdate reads later. Movement waits until StartGame sets isAlive,
 * and a pin set by ValidateAndMoveToLastSafeLocation holds until StartGame clears it.
 */
using DG.Tweening;
using Dreamteck.Splines;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StagePlayerController : MonoBehaviour {
    /// <summary>
    /// Heading in degrees around world up. Input, DOTween, boost steering and respawn all write it,
    /// and FixedUpdate reduces it with % 360, which keeps the sign, so -30 stays -30.
    /// </summary>
    public float rotationAngle = 0;
    public GameObject playerSphere;
    private Rigidbody rb;
    /// <summary>
    /// Time.time of the last ground contact or hop end. Airtime is measured from here.
    /// </summary>
    private float fallOffTime;
    private bool isAlive = false;
    public ParticleSystem perfectParticles;
    public GameObject debugObj;

    public ParticleSystem leftSkid;
    public ParticleSystem rightSkid;
    public ParticleSystem landingSparks;
    public ParticleSystem flyingSparks;
    public GameObject fakeShadow;

    public ParticleSystem perfectHitParticles;

    /// <summary>
    /// Multiplies forward speed, turn rate, grounded fall speed, sphere spin and airtime.
    /// </summary>
    private float difficultyScale = 1;
    private float turnSpeed = 1.85f;
    private float forwardSpeed = 18;
    /// <summary>
    /// Airtime limit in scaled seconds. deathPercent is airtime divided by this.
    /// </summary>
    private float timeToDeath = 5f;

    private bool shouldVibrate = true;

    public static StagePlayerController instance;
    public bool hitPerfect = false;
    public bool hitGlass = false;
    private int hitCheckpointNum;
    /// <summary>
    /// Physics steps counted since hitGlass was set. Scoring waits until it exceeds 2, so it runs
    /// on the fourth step after the hit, and a perfect-zone trigger arriving in between is still
    /// counted.
    /// </summary>
    private int hitFrames = 0;
    private bool shadowMinSnapRange = false;
    /// <summary>
    /// Height at the last landing. Airtime only counts while the ball is below it, so the 2-unit
    /// hop rise is not counted.
    /// </summary>
    private float lowestYAfterSkip = 0;
    private float oldSpeed = 1;

    public SplineComputer lastTouchedSpline;
    private bool isBoosting = false;
    private List<Vector3> boostPoints;
    private Vector3 lastTouchLocation;

    private bool hasWon = false;

    /// <summary>
    /// Counts airborne steps below lowestYAfterSkip and goes back to 0 on contact. Above 10 a
    /// contact counts as a skip landing, and above 40 sparks start. HopOnBegin sets -20, so after a
    /// hop it takes 31 such steps before a landing counts again.
    /// </summary>
    private int wasGrounded = 0;
    private bool isHopping = false;

    /// <summary>
    /// Set when the ball collides with a perfectzone object. The next FixedUpdate treats this like
    /// ground contact when not hopping, and the contact clears it.
    /// </summary>
    private bool detectedCollision = false;
    private Collision cachedColl;

    /// <summary>
    /// Set true on the first downward cast that hits a spline, and never cleared. Movement waits
    /// for it.
    /// </summary>
    private bool doesWorldExistYet = false;

    /// <summary>
    /// While restartPaused is set, FixedUpdate holds the ball at restartLocation. StartGame clears
    /// it.
    /// </summary>
    private Vector3 restartLocation;
    private bool restartPaused = false;

    /// <summary>
    /// 0 for no turn, 1 for left, 2 for right, as written in the last FixedUpdate.
    /// </summary>
    public static int MovementCode;

    // Start is called before the first frame update
    void Start() {
        rb = GetComponent<Rigidbody>();
        // Gravity stays off because FixedUpdate sets the whole velocity, vertical part included.
        rb.useGravity = false;

        instance = this;

        playerSphere.transform.position = transform.position;

        if (ABTestManager.TestingEasy) {
            difficultyScale = 0.9f;
        } else if (ABTestManager.TestingHard) {
            difficultyScale = 1.12f;
        }
        if (ABTestManager.TestingEasierSkips) {
            timeToDeath = 5.5f;
        }

        difficultyScale = StageDataGenerator.GetSpeed();
    }
    /// <summary>
    /// Returns the current scale, which StartGame and ValidateAndMoveToLastSafeLocation refresh
    /// from StageDataGenerator.GetSpeed.
    /// </summary>
    public float GetDifficultyScale() {
        return difficultyScale;
    }

    /// <summary>
    /// Resets fallOffTime so airtime starts fresh, and releases the respawn pin.
    /// </summary>
    public void StartGame() {
        isAlive = true;
        fallOffTime = Time.time;
        restartPaused = false;
        shouldVibrate = DataManager.HapticOn() && HapticManager.IsHapticSupported();

        difficultyScale = StageDataGenerator.GetSpeed();
    }

    private void Update() {
        // playerSphere is a separate object. It only follows the position, and FixedUpdate rotates
        // it itself.
        playerSphere.transform.position = transform.position;
    }

    private void LateUpdate() {
        Vector3 lookVector = Quaternion.AngleAxis(rotationAngle, Vector3.up) * Vector3.forward * difficultyScale * forwardSpeed;

        // Near the ground, this puts the shadow 0.3 units behind the ball along its heading,
        // replacing the spot under the ball that FixedUpdate set.
        if (shadowMinSnapRange) {
            fakeShadow.transform.position = transform.position + Vector3.down * 0f - lookVector.normalized * 0.3f;
        } 
    }

    /// <summary>
    /// Updates the sphere to reflect the current used character
    /// </summary>
    public void UpdateSkin() {
        // The new sphere takes the prefab's rotation, so the roll built up so far is lost.
        GameObject newSphere = Instantiate(ChallengeManager.GetCurrentBallPrefab());
        newSphere.transform.position = playerSphere.transform.position;
        Destroy(playerSphere);
        playerSphere = newSphere;

        // Only non-premium balls get the current ball's main texture copied onto their material.
        if (!ChallengeManager.IsCurrentBallPremium()) {
            playerSphere.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", ChallengeManager.GetCurrentBall().GetTexture("_MainTex"));
        }
    }

    public bool IsPlayerAlive() {
        return isAlive;
    }
    private void Kill() {
        // The guard means MakeGameOver runs only once until isAlive is set again.
        if (!isAlive) { return; }
        isAlive = false;
        StageGameManager.instance.MakeGameOver();
        print("kill");
    }

    private void OnCollisionEnter(Collision collision) {
        // Glass is hidden by turning off its child renderers. Its checkpoint number is stored for
        // scoring later in FixedUpdate, and the return skips the other tag checks.
        if (collision.other.tag == "BreakableGlass") {
            StageCameraController.instance.HitShake();

            hitCheckpointNum = (collision.gameObject.GetComponent<Checkpoint>()).number;
            hitGlass = true;
            var childPieces = collision.gameObject.transform.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < childPieces.Length; i++) {
                childPieces[i].enabled = false;
            }
            
            return;
        }
        if (collision.other.tag == "perfectzone") {
            detectedCollision = true;
            cachedColl = collision;
        }
        if (collision.other.tag == "LevelGoal") {
            // Clearing isAlive stops normal movement, and hasWon sends FixedUpdate into its win
            // branch.
            isAlive = false;
            hasWon = true;
            StageGameManager.instance.MakeWin();
            rb.velocity = Vector3.zero;
        }
    }

    private void OnTriggerEnter(Collider other) {
        // Destroying the zone stops it from setting hitPerfect a second time.
        if (other.tag == "perfectzone") {
            hitPerfect = true;
            Destroy(other.gameObject);
        }
        if (other.tag == "Currency") {
            Destroy(other);
            other.GetComponent<CurrencySpin>().PickupAnimate();

            StageGameManager.instance.AddCurrencyPickup(1);
            return;
        }
    }

    /// <summary>
    /// While isHopping is set, FixedUpdate zeroes the velocity, so only the tweens move the ball.
    /// </summary>
    private void HopOnBegin() {
        isHopping = true;
        wasGrounded = -20;
    }

    private void HopOnEnd() {
        isHopping = false;
        fallOffTime = Time.time;
    }
    private void FixedUpdate() {
        // A 5-unit cast sets the shadow below the ball. The snap test parses as (d < 0.6 and not
        // boosting) or (d < 0.7 and boosting).
        if (Physics.SphereCast(transform.position, 0.5f, Vector3.down, out RaycastHit outHitBelow, 5, LayerMask.GetMask("spline"))) {
            fakeShadow.transform.position = transform.position - Vector3.up * (outHitBelow.distance - 0.4f);

            if (outHitBelow.distance < 0.6f && !isBoosting || (outHitBelow.distance < 0.7f && isBoosting)) {
                shadowMinSnapRange = true;
            }
            else {
                shadowMinSnapRange = false;
            }

            doesWorldExistYet = true;
        } else {
            shadowMinSnapRange = false;
        }

        if (restartPaused) {
            transform.position = restartLocation;
        }

        // Ground contact sets this to -2 and falling sets it to -20 (times difficultyScale in the
        // falling-platform test).
        float fallingVectorScalar = -10 * difficultyScale;

        if (isAlive && doesWorldExistYet && !isBoosting) {
            float forwardScalarSpeed = Mathf.Max(forwardSpeed * difficultyScale, StageGameManager.instance.baseSpeedIncrease);

            Vector3 lookVector = Quaternion.AngleAxis(rotationAngle, Vector3.up) * Vector3.forward * difficultyScale * forwardSpeed;

            bool hitSpline = Physics.SphereCast(transform.position, 0.5f, Vector3.down, out RaycastHit outHit, 0.6f, LayerMask.GetMask("spline"));
            // && binds tighter than ||, so a spline hit counts even mid-hop, while a cached
            // collision counts only when not hopping.
            if (hitSpline || detectedCollision && !isHopping) {
                var groundedEmission = flyingSparks.emission;
                groundedEmission.rateOverTime = 0;
                lastTouchLocation = transform.position;
                StageCameraController.instance.SetShake(false);

                // Contact after more than 10 airborne steps is a skip landing. It fires effects
                // and points, then takes a new heading from the track.
                if (wasGrounded > 10) {
                    StageCameraController.instance.SetShake(false);
                    float hopAngle = rotationAngle;

                    landingSparks.Emit(30);
                    ChallengeManager.Skipped();
                    FeverManager.Instance.IncPoints(1);

                    boostPoints = new List<Vector3>();

                    if (hitSpline) {
                        lastTouchedSpline = outHit.collider.gameObject.GetComponent<SplineComputer>();
                    }

                    if (shouldVibrate) {
                        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
                    }

                    if (hitSpline) {
                        SplineComputer spline = outHit.collider.gameObject.GetComponent<SplineComputer>();

                        // Projection is the 0 to 1 position along the spline. Near the end a step
                        // ahead would run past 1, so the surface normal's yaw is used instead.
                        // Elsewhere the heading is the direction between the point and one 0.006
                        // further along.
                        double projection = spline.Project(outHit.point, 3);
                        if (projection > 0.994) {
                            hopAngle = Quaternion.LookRotation(outHit.normal).eulerAngles.y;
                        }
                        else {
                            hopAngle = Quaternion.LookRotation(spline.EvaluatePosition(projection + 0.006) - spline.EvaluatePosition(projection)).eulerAngles.y;
                        }
                    }
                    else if (detectedCollision) {
                        SplineComputer spline = cachedColl.collider.gameObject.GetComponent<SplineComputer>();

                        double projection = spline.Project(cachedColl.contacts[0].point, 3);
                        if (projection > 0.997) {
                            hopAngle = Quaternion.LookRotation(cachedColl.contacts[0].normal).eulerAngles.y;
                        }
                        else {
                            hopAngle = Quaternion.LookRotation(spline.EvaluatePosition(projection + 0.003) - spline.EvaluatePosition(projection)).eulerAngles.y;
                        }
                    }
                    // This wraps the turn into -180 to 180. With hopAngle 350 and rotationAngle
                    // 10, the raw 340 becomes -20, a 20-degree left turn.
                    float angleToTween = hopAngle - rotationAngle;

                    angleToTween %= 360;
                    if (angleToTween > 180) { angleToTween -= 360; } //Rounds it to make it in direction of closest side to edge
                    else if (angleToTween < -180) { angleToTween += 360; }

                    // For turns over 60 degrees, both angles are moved into 0 to 360, then one
                    // drops by 360 if the gap is over 180, so the tween takes the short way. With
                    // rotation 300 and hop 20, rotation becomes -60 and the tween covers 80
                    // degrees.
                    if (Mathf.Abs(angleToTween) > 60) { //Rotate it in steps
                        HopOnBegin();
                        rotationAngle += 360;
                        rotationAngle %= 360;
                        hopAngle += 360;
                        hopAngle %= 360;

                        if (Mathf.Abs(hopAngle - rotationAngle) > 180) {
                            if (hopAngle > rotationAngle) { hopAngle -= 360; }
                            else { rotationAngle -= 360; }
                        }

                        if (!isBoosting) {
                            // Turns over 0.5 s while rising 2 units. HopOnEnd runs when the turn
                            // finishes and resets fallOffTime.
                            DOTween.To(() => rotationAngle, x => rotationAngle = x, hopAngle, 0.5f)
                                .OnComplete(() => HopOnEnd());
                            transform.DOMove(transform.position + Vector3.up * 2.0f, 0.5f).SetEase(Ease.OutCubic);
                        }
                        else {
                            // The boost heading points at the next spline point with height
                            // removed. Only its direction matters to LookRotation.
                            Vector3 boostDirection = StageSplineController.GetNextPoint(transform.position) - rb.position;
                            boostDirection = new Vector3(boostDirection.x, 0, boostDirection.z).normalized * forwardSpeed * 2;
                            float boostAngle = Quaternion.LookRotation(boostDirection, Vector3.up).eulerAngles.y;
                            boostAngle += 360;
                            boostAngle %= 360;

                            if (Mathf.Abs(boostAngle - rotationAngle) > 180) {
                                if (boostAngle > rotationAngle) { boostAngle -= 360; }
                                else { rotationAngle -= 360; }
                            }

                            DOTween.To(() => rotationAngle, x => rotationAngle = x, boostAngle, 0.5f);
                            // The ball rises 2 units, then drops 1.5 in 0.375 s. Only then does
                            // the hop end and FeverManager hear that the animation is complete.
                            transform.DOMove(transform.position + Vector3.up * 2.0f, 0.5f).SetEase(Ease.OutCubic)
                                .OnComplete(() => {
                                    AnimateBoostRings();
                                    transform.DOMove(transform.position - Vector3.up * 1.5f, 0.375f)
                                    .OnComplete(() => {
                                        HopOnEnd();
                                        FeverManager.Instance.SetAnimationComplete();
                                    });
                                });

                        }
                    }
                    else if (isBoosting) { //Step animation while boosting
                        // During boost, even small turns play the same rise-and-drop toward the
                        // next spline point.
                        HopOnBegin();
                        rotationAngle += 360;
                        rotationAngle %= 360;
                        hopAngle += 360;
                        hopAngle %= 360;

                        if (Mathf.Abs(hopAngle - rotationAngle) > 180) {
                            if (hopAngle > rotationAngle) { hopAngle -= 360; }
                            else { rotationAngle -= 360; }
                        }

                        Vector3 boostDirection = StageSplineController.GetNextPoint(transform.position) - rb.position;
                        boostDirection = new Vector3(boostDirection.x, 0, boostDirection.z).normalized * forwardSpeed * 2;
                        float boostAngle = Quaternion.LookRotation(boostDirection, Vector3.up).eulerAngles.y;
                        boostAngle += 360;
                        boostAngle %= 360;

                        if (Mathf.Abs(boostAngle - rotationAngle) > 180) {
                            if (boostAngle > rotationAngle) { boostAngle -= 360; }
                            else { rotationAngle -= 360; }
                        }

                        DOTween.To(() => rotationAngle, x => rotationAngle = x, boostAngle, 0.5f);
                        transform.DOMove(transform.position + Vector3.up * 2.0f, 0.5f)
                            .SetEase(Ease.OutCubic)
                            .OnComplete(() => {
                                AnimateBoostRings();
                                transform.DOMove(transform.position - Vector3.up * 1.5f, 0.375f)
                                .OnComplete(() => {
                                    HopOnEnd();
                                    FeverManager.Instance.SetAnimationComplete();
                                });
                            });
                    }
                    // Recorded before the tween moves the ball, so this is the contact height.
                    lowestYAfterSkip = transform.position.y;

                    // Takes the bonus tier from airtime before deathPercent is reset below. For
                    // example, 0.45 × 5 = 2.25, which floors to 2 and gives SkipBonus(2). Below
                    // 0.2 there is no bonus.
                    int multiplierNum = Mathf.FloorToInt(StageGameManager.instance.deathPercent * 5);
                    if (multiplierNum >= 1) {
                        StageGameManager.instance.SkipBonus(multiplierNum);
                    }
                }
                detectedCollision = false;
                wasGrounded = 0;
                // Pulls the ball down to 0.3 units above the surface so contact holds on the next
                // step.
                if (hitSpline) { transform.position += Vector3.down * (outHit.distance - 0.3f); }
                fallOffTime = Time.time;
                StageGameManager.instance.deathPercent = 0;

                if (ABTestManager.TestingFallingPlatforms) {
                    fallingVectorScalar = -2 * difficultyScale;
                } else {
                    fallingVectorScalar = -2;
                }

                // A ray from 0.4 units to the left side that finds nothing below means the ball is
                // riding an edge, so it emits skid particles and counts grind time. Both sides can
                // count in the same step.
                if (!isHopping && !Physics.Raycast(transform.position + Quaternion.AngleAxis(rotationAngle - 90, Vector3.up) * Vector3.forward * 0.4f, Vector3.down))
                {
                    leftSkid.Emit(4);
                    ChallengeManager.GrindDistance(Time.fixedDeltaTime);
                }
                if (!isHopping && !Physics.Raycast(transform.position + Quaternion.AngleAxis(rotationAngle + 90, Vector3.up) * Vector3.forward * 0.4f, Vector3.down))
                {
                    rightSkid.Emit(4);
                    ChallengeManager.GrindDistance(Time.fixedDeltaTime);
                }
            }
            else if (!isHopping) { //Is falling one slope to another
                if (ABTestManager.TestingFallingPlatforms) {
                    fallingVectorScalar = -20 * difficultyScale;
                } else {
                    fallingVectorScalar = -20;
                }

                // Airtime scales with difficulty. With scale 1.2 and limit 5, 2.5 real seconds
                // gives 3, so deathPercent is 0.6 and the shake is already on. Death comes at
                // about 4.17 s.
                if (transform.position.y < lowestYAfterSkip) {
                    wasGrounded++;
                    float timeToCheck = (Time.time - fallOffTime) * difficultyScale;
                    StageGameManager.instance.deathPercent = timeToCheck / timeToDeath;

                    if (timeToCheck >= 1.25f) {
                        StageCameraController.instance.SetShake(true);
                    }
                    if (timeToCheck >= timeToDeath) {
                        Kill();
                    }
                }
                if (wasGrounded > 40 && !restartPaused && !isBoosting) { //Add the off-spline particles 
                    var emission = flyingSparks.emission;
                    // The spark rate grows by one per step past 40 and stops at 120. For example,
                    // wasGrounded 100 gives 60.
                    emission.rateOverTime = Mathf.Min(wasGrounded - 40, 120); 
                }
            }
            if (!isHopping) {
                // Horizontal speed is forwardSpeed × difficultyScale along the heading. The sphere
                // spins 15 degrees per step on contact and 5 in the air, about the axis across its
                // heading.
                rb.velocity = new Vector3(lookVector.x, fallingVectorScalar, lookVector.z);
                if (wasGrounded == 0) {
                    playerSphere.transform.localRotation = Quaternion.AngleAxis(-15 * difficultyScale, Vector3.Cross(lookVector, Vector3.up)) * playerSphere.transform.localRotation;
                    ChallengeManager.RollDistance(Time.fixedDeltaTime * difficultyScale);
                } else {
                    playerSphere.transform.localRotation = Quaternion.AngleAxis(-5 * difficultyScale, Vector3.Cross(lookVector, Vector3.up)) * playerSphere.transform.localRotation;
                }
            }
            else {
                rb.velocity = Vector3.zero;
            }


            Vector3 mousePos = Input.mousePosition;


            // The left half of the screen turns left. At 1.85 degrees per step and scale 1, a 0.02
            // s fixed step gives 92.5 degrees per second. The arrow keys run after the mouse, so
            // both can add turn and the keys set MovementCode last.
            if (Input.GetMouseButton(0)) {
                if (mousePos.x < Screen.width / 2) {
                    rotationAngle -= turnSpeed * difficultyScale;
                    MovementCode = 1;
                }
                else {
                    rotationAngle += turnSpeed * difficultyScale;
                    MovementCode = 2;
                }
            }
            else {
                MovementCode = 0;
            }
            if (Input.GetKey(KeyCode.LeftArrow)) {
                rotationAngle -= turnSpeed * difficultyScale;
                MovementCode = 1;
            }
            else if (Input.GetKey(KeyCode.RightArrow)) {
                rotationAngle += turnSpeed * difficultyScale;
                MovementCode = 2;
            }

            // Consumes the glass hit. Under TestingScoring it scores 1, flagged when the hit was
            // perfect. Otherwise it scores the checkpoint number and buzzes.
            if (hitGlass && hitFrames > 2) {
                if (ABTestManager.TestingScoring) {
                    if (hitPerfect) {
                        StageGameManager.instance.SetScore(1, true);
                    }
                    else {
                        StageGameManager.instance.SetScore(1);
                    }
                }
                else {
                    StageGameManager.instance.SetScore(hitCheckpointNum);
                    if (shouldVibrate) {
                        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
                    }
                }
                ChallengeManager.GlassHit(hitCheckpointNum);

                hitGlass = false;
                hitPerfect = false;
                hitFrames = 0;
            }
            else if (hitGlass) {
                hitFrames++;
            }
        }

        // Boost movement replaces the block above, which is skipped while boosting. It needs a
        // spline from an earlier landing.
        if (isBoosting && isAlive && !isHopping && lastTouchedSpline != null) {
            var boostEmission = flyingSparks.emission;
            boostEmission.rateOverTime = 120;

            bool boostHitSpline = Physics.SphereCast(transform.position, 0.5f, Vector3.down, out RaycastHit boostHit, 0.6f, LayerMask.GetMask("spline"));
            if (boostHitSpline) {
                Debug.DrawRay(transform.position, Vector3.down * (boostHit.distance - 0.3f));
                transform.position += Vector3.down * (boostHit.distance - 0.3f);
            }

            Vector3 boostVelocity = StageSplineController.GetNextPoint(transform.position) - rb.position;
            // Boost speed is 2 × forwardSpeed, not scaled by difficulty. It falls at -4 when a
            // spline is found below and at -20 otherwise.
            boostVelocity = new Vector3(boostVelocity.x, 0, boostVelocity.z).normalized * forwardSpeed * 2;
            float verticalSpeed = -20;
            if (boostHitSpline) {
                verticalSpeed = -4;
            }
            rb.velocity = new Vector3(boostVelocity.x, verticalSpeed, boostVelocity.z);
            // LookRotation's yaw ignores the vertical part, so the heading follows the horizontal
            // boost direction.
            rotationAngle = Quaternion.LookRotation(rb.velocity, Vector3.up).eulerAngles.y;

            // Glass hits are scored here because the normal-path scoring is skipped during boost.
            if (hitGlass && hitFrames > 2) {
                if (ABTestManager.TestingScoring) {
                    if (hitPerfect) {
                        StageGameManager.instance.SetScore(1, true);
                    }
                    else {
                        StageGameManager.instance.SetScore(1);
                    }
                }
                else {
                    StageGameManager.instance.SetScore(hitCheckpointNum);
                    if (shouldVibrate) {
                        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
                    }
                }
                ChallengeManager.GlassHit(hitCheckpointNum);

                hitGlass = false;
                hitPerfect = false;
                hitFrames = 0;
            }
            else if (hitGlass) {
                hitFrames++;
            }

            // Airtime keeps resetting, so the ball cannot die while boosting.
            fallOffTime = Time.time;
            StageGameManager.instance.deathPercent = 0;

            wasGrounded = 0;
        }

        rotationAngle %= 360;

        if (!isAlive && hasWon) { //Win
            rb.velocity = Vector3.zero;
            if (StageGameManager.instance.deathPercent < 1) {
                // In FixedUpdate, Time.deltaTime is the fixed step, so deathPercent fills to about
                // 1 in roughly 0.25 s after a win.
                StageGameManager.instance.deathPercent += 4 * Time.deltaTime;
            }
        }

        playerSphere.transform.position = transform.position;
    }

    private void AnimateBoostRings() {
    }

    /// <summary>
    /// Starting a boost only sets the flag. Ending one turns the sparks off and plays a 2-unit hop,
    /// and HopOnEnd then restarts airtime.
    /// </summary>
    public void SetBoost(bool boost) {
        isBoosting = boost;
        if (!boost) { //End Boost
            HopOnBegin();
            var emission = flyingSparks.emission;
            emission.rateOverTime = 0;
            transform.DOMove(transform.position + Vector3.up * 2.0f, 0.5f).SetEase(Ease.OutCubic)
                .OnComplete(() => {
                    HopOnEnd();
                });
        }
    }

    public bool ValidateAndMoveToLastSafeLocation() {
        // Casts down 5 units from 1 unit above the last contact point. If no spline is found, it
        // returns false and changes nothing.
        if (Physics.SphereCast(lastTouchLocation + Vector3.up, 0.5f, Vector3.down, out RaycastHit belowLastHit, 5, LayerMask.GetMask("spline"))) { //Set player to valid spline
            SplineComputer spline = (belowLastHit.collider).gameObject.GetComponent<SplineComputer>();

            double projection = spline.Project(belowLastHit.point, 3);
            // The heading rule matches landings, but the end cut-off is 0.969 and the look-ahead
            // step is 0.03.
            if (projection > 0.969) {
                rotationAngle = Quaternion.LookRotation(belowLastHit.normal).eulerAngles.y;
            }
            else {
                rotationAngle = Quaternion.LookRotation(spline.EvaluatePosition(projection + 0.03) - spline.EvaluatePosition(projection)).eulerAngles.y;
            }

            rb.velocity = Vector3.zero;
            rb.useGravity = false;
            // Places the ball 4 units above the projected spline point and pins it there until
            // StartGame clears restartPaused.
            restartLocation = spline.EvaluatePosition(projection) + Vector3.up * 4;
            transform.position = restartLocation;
            restartPaused = true;

            var emission = flyingSparks.emission;
            emission.rateOverTime = (0);

            // Keeps the previous scale and takes a fresh one for the restarted run.
            oldSpeed = difficultyScale;
            difficultyScale = StageDataGenerator.GetSpeed();
            MonoBehaviour.print(difficultyScale + " new speed scalar");

            return true;
        }
        else {
            MonoBehaviour.print("FAILED TO REPLACE PLAYER");
            return false;
        }
    }
}
