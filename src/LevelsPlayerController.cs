/*
 * Drives the player ball through a level. Each physics step it sphere-casts down onto the "spline"
 * layer to decide whether the ball is grounded, sets the rigidbody velocity from a heading angle
 * and a speed scale, and turns the heading from mouse or arrow-key input. A counter of airborne
 * steps (wasGrounded) decides when a touchdown counts as a landing. A landing emits sparks, counts
 * a skip, may vibrate, and can start a tweened hop that swings the heading onto the spline's
 * direction. Falling below the last landing height fills a death percent on LevelsGameManager
 * until the ball is killed. Goal, obstacle and coin colliders end or reward the run.
 */
using UnityEngine;
using DG.Tweening;
using StackableDecorator;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Dreamteck.Splines;
using UnityEngine.UI;

public class LevelsPlayerController : MonoBehaviour
{
	/// <summary>
	/// Set in Start to this object. Other scripts, such as the ring animator, read the player's
	/// position through it.
	/// </summary>
	public static LevelsPlayerController instance = null;
    /// <summary>
    /// Multiplies forward speed, turn rate, roll speed and the fall timer. Start replaces the
    /// serialized value with the current level's speed.
    /// </summary>
    [SerializeField] private float difficultyScale = 1f;

	/// <summary>
	/// Heading in degrees around world up; 0 moves along +Z. Steering adds to it without wrapping,
	/// so it can leave 0..360 until a hop brings it back into range.
	/// </summary>
	public float rotationAngle;


	/// <summary>
	/// Degrees added to the heading per physics step while steering, before difficultyScale is
	/// applied.
	/// </summary>
	private float turnSpeed = 1.85f;
	private float forwardSpeed = 18f;
	public GameObject playerSphere;

	Rigidbody rb;

	/// <summary>
	/// Time the ball last touched ground or finished a hop. The fall timer in FixedUpdate counts
	/// from here.
	/// </summary>
	private float fallOffTime;
	/// <summary>
	/// Scaled fall time at which Kill is called. It is also the divisor that turns fall time into
	/// deathPercent.
	/// </summary>
	private float timeToDeath = 5f;
	public bool isAlive;

	//Skid Emissions
	public ParticleSystem leftSkid;
	public ParticleSystem rightSkid;

	public ParticleSystem landingSparks;
	public ParticleSystem flyingSparks;

	public GameObject fakeShadow;

	public LevelsRingAnimate collectRing;

	public GameObject scoreText;

	//Double Skip Help
	private bool shadowMinSnapRange = false;
	/// <summary>
	/// Height recorded at the last landing. Falling is only timed, and wasGrounded only counted,
	/// once the ball drops below it.
	/// </summary>
	private float lowestYAfterSkip = 0f;

    //Color flash
    public Color textFlashColor;

    public GameObject coinExpansion;

	private bool hasWon = false;

    public bool doRotates = true;

    /// <summary>
    /// Last steering input, for other scripts: 0 is none, 1 is left, 2 is right.
    /// </summary>
    public static int MovementCode = 0;

    private bool shouldVibrate = true;

    /// <summary>
    /// Arms movement. FixedUpdate moves and steers nothing until isAlive is true. The fall timer
    /// starts here, so time before the game began is not counted as falling. Vibration is decided
    /// once, from the saved setting and device support.
    /// </summary>
    public void StartGame()
    {
        isAlive = true;
        fallOffTime = Time.time;
        shouldVibrate = DataManager.HapticOn() && HapticManager.IsHapticSupported();
        // Lets movement begin even before the ground cast has found the spline.
        doesWorldExistYet = true;
    }

    /// <summary>
    /// Physics steps spent falling below the last landing height; set to 0 whenever the ball is
    /// grounded. A value above 10 at touchdown counts as a landing. Above 40 it drives the flying
    /// sparks.
    /// </summary>
    int wasGrounded = 0;
    bool isHopping = false;

    void Start() {
		rb = GetComponent<Rigidbody>();
		// Gravity is off because FixedUpdate writes the vertical velocity itself: -2 on the
		// ground, -20 in the air.
		rb.useGravity = false;

        instance = this;

        playerSphere.transform.position = transform.position;
        // Needs LevelManager.instance and its current level to exist when this Start runs.
        difficultyScale = LevelManager.instance.GetCurrentLevel().speed;
	}

    private void Update()
    {
        playerSphere.transform.position = transform.position;
    }

    void LateUpdate() {
		// While the ball is within snap range of the ground, pins the fake shadow to the ball,
		// pulled 0.3 units back against the travel direction.
		Vector3 movementDir = Quaternion.AngleAxis(rotationAngle, Vector3.up) * Vector3.forward * difficultyScale * forwardSpeed;
        if (shadowMinSnapRange) {
            fakeShadow.transform.position = transform.position + Vector3.down * (0) - movementDir.normalized * 0.3f;
        }

    }

    /// <summary>
    /// Swaps the visible ball for a fresh copy of the selected prefab at the same spot. For
    /// non-premium balls it copies the _MainTex texture from ChallengeManager.GetCurrentBall().
    /// </summary>
    public void UpdateSkin()
    {
        GameObject go = Instantiate(ChallengeManager.GetCurrentBallPrefab());
        go.transform.position = playerSphere.transform.position;

        Destroy(playerSphere);
        playerSphere = go;

        if (!ChallengeManager.IsCurrentBallPremium())
        {
            playerSphere.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", ChallengeManager.GetCurrentBall().GetTexture("_MainTex"));
        }
    }

    /// <summary>
    /// Guarded by isAlive, so MakeGameOver is called once even if several obstacles are hit.
    /// </summary>
    void Kill() {
		if (!isAlive)
			return;

		isAlive = false;
        LevelsGameManager.instance.MakeGameOver();
        print("kill");
	}

    bool detectedCollision = false;
    Collision cachedColl;
    /// <summary>
    /// Reaching the goal clears isAlive, which stops movement and steering in FixedUpdate. hasWon
    /// then holds the ball still and fills deathPercent.
    /// </summary>
    void OnCollisionEnter(Collision collision) {
        if (collision.other.tag == "LevelGoal") {
            isAlive = false;
            hasWon = true;
            LevelsGameManager.instance.MakeWin();
            rb.velocity = Vector3.zero;
        }
        if (collision.other.tag == "Obstacle") {
            Kill();
            rb.velocity = Vector3.zero;
        }
	}

	void OnTriggerEnter(Collider other)
	{
		// Coins are triggers: each one is destroyed and counted, and the ring and score text give
		// feedback.
		if (other.gameObject.tag == "Coin")
		{
			Destroy(other.gameObject);
            LevelsGameManager.instance.IncCoins();
            collectRing.Animate();

            // Kills any running punch and resets the scale first, so rapid pickups don't stack
            // scale offsets.
            scoreText.transform.DOKill();
            scoreText.transform.localScale = Vector3.one;
            scoreText.transform.DOPunchScale(Vector3.one * 0.25f, 0.25f, 10, 1f);

            Text text = scoreText.GetComponent<Text>();
            text.color = textFlashColor;
            text.DOColor(Color.white, 0.5f);
		}
	}

	/// <summary>
	/// While hopping, FixedUpdate zeroes the velocity and skips the fall logic. wasGrounded starts
	/// at -20, so after a hop the next touchdown needs 31 counted steps rather than 11 to count as
	/// a landing.
	/// </summary>
	void HopOnBegin()
	{
		isHopping = true;
        wasGrounded = -20;
	}

	/// <summary>
	/// Restarts the fall timer so the hop's half second isn't counted as falling.
	/// </summary>
	void HopOnEnd()
	{
        isHopping = false;
        fallOffTime = Time.time;
    }

    /// <summary>
    /// Stays false until StartGame runs or the ground cast first hits the spline. Before then
    /// FixedUpdate moves nothing.
    /// </summary>
    private bool doesWorldExistYet = false;

	/// <summary>
	/// Each physics step: ground detection, landing handling, velocity, fall timing and steering,
	/// then the visual sphere is moved onto the body.
	/// </summary>
	void FixedUpdate() {

        RaycastHit hitInfo; //For shadow and down ray
        // A long 5-unit cast used only for the shadow: it places the shadow 0.4 units above the
        // hit and flags when the ball is within 0.6 of the ground.
        if (Physics.SphereCast(transform.position, 0.5f, Vector3.down, out hitInfo, 5f, LayerMask.GetMask("spline")))
        {
            fakeShadow.transform.position = this.transform.position - Vector3.up * (hitInfo.distance - 0.4f);
            if (hitInfo.distance < 0.6f) {
                shadowMinSnapRange = true;
            }
            else {
                shadowMinSnapRange = false;
            }
            doesWorldExistYet = true;
        }
        else {
            shadowMinSnapRange = false;
        }
        float downwardVelocity = -10f;
        if (isAlive && doesWorldExistYet) {
            Vector3 movementDir = Quaternion.AngleAxis(rotationAngle, Vector3.up) * Vector3.forward * difficultyScale * forwardSpeed;

            // The short 0.6-unit cast is the real grounded test, matching the shadow's snap
            // threshold.
            bool useRay = Physics.SphereCast(transform.position  , 0.5f, Vector3.down, out hitInfo, 0.6f, LayerMask.GetMask("spline"));

            // Grounded branch: stops flying sparks and camera shake, handles a landing if the ball
            // was airborne long enough, then sticks the ball to the surface.
            if (useRay || (detectedCollision && !isHopping))
            {
                ParticleSystem.EmissionModule em = flyingSparks.emission;
                em.rateOverTime = 0;

                LevelsCameraController.instance.SetShake(false);
                // More than 10 counted airborne steps marks a real landing (a skip). Shorter gaps
                // are treated as continuous rolling.
                if (wasGrounded > 10)
                {
                    LevelsCameraController.instance.SetShake(false);
                    // Defaults to the current heading, so if no spline is found the angle
                    // difference is 0 and no hop happens.
                    float yDir = rotationAngle;

                    landingSparks.Emit(30);

                    if (!LevelsGameManager.instance.IsTesting)
                    {
                        LevelsGameManager.instance.IncSkips();
                    }

                    if (shouldVibrate)
                    {
                        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
                    }

                    if (useRay)
                    {
                        SplineComputer spline = hitInfo.collider.gameObject.GetComponent<SplineComputer>();
                        if (spline != null)
                        {
                            // Project gives the spline percent nearest the hit point. Above 0.994
                            // there is no room to sample ahead, so the yaw of the surface normal
                            // is used. Otherwise the yaw of the chord to a point 0.006 further
                            // along gives the track direction.
                            double onSplineEntry = spline.Project(hitInfo.point);

                            if (onSplineEntry > 0.994)
                            {
                                yDir = Quaternion.LookRotation(hitInfo.normal).eulerAngles.y;
                            }
                            else
                            {
                                yDir = Quaternion.LookRotation(spline.EvaluatePosition(onSplineEntry + 0.006) - spline.EvaluatePosition(onSplineEntry)).eulerAngles.y;
                            }
                        }
                    }
                    else if (detectedCollision)
                    {
                        SplineComputer spline = cachedColl.collider.gameObject.GetComponent<SplineComputer>();
                        if (spline != null)
                        {
                            double onSplineEntry = spline.Project(cachedColl.contacts[0].point);

                            if (onSplineEntry > 0.997)
                            {
                                yDir = Quaternion.LookRotation(cachedColl.contacts[0].normal).eulerAngles.y;
                            }
                            else
                            {
                                yDir = Quaternion.LookRotation(spline.EvaluatePosition(onSplineEntry + 0.003) - spline.EvaluatePosition(onSplineEntry)).eulerAngles.y;
                            }
                        }
                    }

                    // Wraps the heading difference into -180..180. Example: yDir 10 and
                    // rotationAngle 350 give -340, which % 360 leaves unchanged, so +360 yields
                    // 20.
                    float angDif = yDir - rotationAngle;
                    angDif %= 360;
                    if (angDif > 180f)
                        angDif -= 360f;
                    else if (angDif < -180f)
                        angDif += 360f;

                    // A turn of more than 60 degrees, when rotates are enabled, triggers a hop.
                    // The heading is tweened to the track direction over 0.5 s while the ball
                    // rises 2 units.
                    if (Mathf.Abs(angDif) > 60 && doRotates)
                    {
                        HopOnBegin();
                        // Brings both angles into 0..360, then shifts one by 360 so the tween
                        // takes the short way. Example: rotationAngle 350 and yDir 80 differ by
                        // 270 > 180. yDir is the smaller, so rotationAngle becomes -10 and the
                        // tween runs from -10 to 80.
                        rotationAngle += 360f;
                        rotationAngle %= 360f;
                        yDir += 360f;
                        yDir %= 360f;
                        if (Mathf.Abs(yDir - rotationAngle) > 180f)
                        {
                            if (yDir > rotationAngle)
                            {
                                yDir -= 360f;
                            }
                            else
                            {
                                rotationAngle -= 360f;
                            }
                        }
                        DOTween.To(() => { return rotationAngle; }, x => rotationAngle = x, yDir, 0.5f).OnComplete(() =>
                        {
                            HopOnEnd();
                        });
                        transform.DOMove(transform.position + Vector3.up * 2, 0.5f).SetEase(Ease.OutCubic);
                    }
                    // Landing height; falling is only timed once the ball drops below it.
                    lowestYAfterSkip = transform.position.y;
                }

                detectedCollision = false;
                wasGrounded = 0;
                if (useRay)
                {
                    // Snaps the ball down to 0.3 units above the cast hit so it hugs the track.
                    transform.position += Vector3.down * (hitInfo.distance - 0.3f);
                }
                fallOffTime = Time.time;
                LevelsGameManager.instance.deathPercent = 0f;
                downwardVelocity = -2;
                // A side skids when a downward ray from 0.4 units to that side of the ball hits no
                // collider, meaning that side hangs over the edge.
                if (!isHopping && !Physics.Raycast(this.transform.position + Quaternion.AngleAxis(rotationAngle - 90f, Vector3.up) * Vector3.forward * 0.4f, Vector3.down)) {
                    leftSkid.Emit(4);
                }
                if (!isHopping && !Physics.Raycast(this.transform.position + Quaternion.AngleAxis(rotationAngle + 90f, Vector3.up) * Vector3.forward * 0.4f, Vector3.down)) {
                    rightSkid.Emit(4);
                }
            }
            else if (!isHopping)
            {
                // Airborne and not hopping: the ball falls at 20 units per second.
                downwardVelocity = -20;

                if (transform.position.y < lowestYAfterSkip)
                {
                    wasGrounded++; //End of hop resets wasGrounded so it doesnt count the hops calcs after its hot

                    // Fall time scaled by difficulty. Example at scale 2, after 1.5 s: percent is
                    // 3 and deathPercent 0.6. Shake starts at percent 1.25, and death comes at 2.5
                    // s, when percent reaches 5.
                    float percent = (Time.time - fallOffTime) * difficultyScale;
                    LevelsGameManager.instance.deathPercent = percent / timeToDeath;
                    
                    if (percent >= 1.25f)
                    {
                        LevelsCameraController.instance.SetShake(true);
                    }

                    if (percent >= timeToDeath)
                    {
                        Kill();
                    }
                }

                // On long falls, flying sparks grow by one per step past 40, capped at 120.
                if (wasGrounded > 40) {
                    ParticleSystem.EmissionModule em = flyingSparks.emission;
                    em.rateOverTime = Mathf.Min(wasGrounded - 40, 120);
                }
            }
            if (!isHopping) {
                // Horizontal velocity follows the heading; vertical comes from the branch above.
                // The visual sphere rolls about the axis across its travel: 15 degrees per step
                // times difficulty on the ground, 5 in the air.
                rb.velocity = new Vector3(movementDir.x, downwardVelocity, movementDir.z);
                //sphere roll Rotate
                if (wasGrounded == 0)
                    playerSphere.transform.localRotation = Quaternion.AngleAxis(-15f * difficultyScale, Vector3.Cross(movementDir, Vector3.up)) * playerSphere.transform.localRotation;
                else
                    playerSphere.transform.localRotation = Quaternion.AngleAxis(-5f * difficultyScale, Vector3.Cross(movementDir, Vector3.up)) * playerSphere.transform.localRotation;
            }
            else {
                // A hop's motion comes only from its tweens, so the physics velocity is held at
                // zero.
                rb.velocity = Vector3.zero;
            }
            Vector3 mouseHoriz = Input.mousePosition;

            // Holding the primary mouse button on the left half of the screen turns left, on the
            // right half turns right. The arrow keys are read afterwards and add to the same step,
            // so both inputs can stack.
            if (Input.GetMouseButton(0))
            {
                if (mouseHoriz.x < Screen.width / 2)
                {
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
        }

        // After a win the ball is held still and deathPercent climbs by 4 per second until it
        // reaches at least 1.
        if (!isAlive && hasWon) {
            rb.velocity = Vector3.zero;
            if (LevelsGameManager.instance.deathPercent < 1f) {
                LevelsGameManager.instance.deathPercent += 4 * Time.deltaTime;
            }
        }




        // Moves the separate visual sphere onto the body after this step's moves.
        playerSphere.transform.position = transform.position;

    }
    
    /// <summary>
    /// The same score flash as a coin pickup, but with a 0.5 s punch and without killing running
    /// tweens or resetting the scale first.
    /// </summary>
    public void PunchScoreText() {
        scoreText.transform.DOPunchScale(Vector3.one * 0.25f, 0.5f, 10, 1f);

        Text text = scoreText.GetComponent<Text>();
        text.color = textFlashColor;
        text.DOColor(Color.white, 0.5f);
    }

}
