/*
 * Builds one descending, winding road segment per component as a Dreamteck spline, then decorates
 * it with checkpoint glass and coins. Static state is shared by every segment. ResetSplineList
 * must run before any segment places glass, since only it creates checkpointList. Start registers
 * each instance in splineList. InitializePoints then lays out the points, carrying thickness,
 * thin-section spacing and the left/right turn bias over from the previous segment. The static
 * GetNextPoint walks that list to find which segment a world position is on, and RefreshRoadSkin
 * and RefreshCheckpoints reapply the current materials to everything already built.
 */
using Dreamteck.Splines;
using System;
using System.Collections.Generic;
using UnityEngine;


public class StageSplineController : MonoBehaviour {
    public SplineComputer sc;
    public MaterialController mc;
    public int stage = 1;
    public GameObject glass;
    public GameObject coin;

    public static float pointDist = 15f;
    public static int numCheckpoints = 0;
    private Vector3 lastPoint;
    /// <summary>
    /// Upper bound in radians for the random turn, used only for later points on the ordinary and
    /// long-step paths of InitializePoints; other points use 0.5.
    /// </summary>
    private float maxTurnAngle = 1.1219975f;
    private static int SplineCount = 0;
    private static int LastIndex = 0;
    private static List<StageSplineController> splineList;
    private static List<GameObject> checkpointList;

    private static float samePercent = 0.6f; // percentage chance the spline doesnt chagne direction
    private static int pointsSinceLastThin = 30; // so thins arent always in the same place
    private static float thinness = 0.4f; // goes down for subsequent thins
    /// <summary>
    /// Road width written into each point's size. Reset raises it to 3 and every point lowers it
    /// toward a floor of 1, so only the start of the first segment is wide and later segments stay
    /// at 1.
    /// </summary>
    private static float thickness = 1f;

    private Vector3 gapGlassPoint;
    private Vector3 gapGlassDirection;
    public GameObject glassMidair;

    public int splineNumber;
    /// <summary>
    /// Per-segment thin countdown: set to 3 when a thin is triggered and decremented after every
    /// point. The following points see 2 (short straight step, thin), 1 (long straight step, thin),
    /// then 0 (short straight step, normal width). It rests at -2.
    /// </summary>
    private int nextIsThin = -1;
    /// <summary>
    /// Side of the last turn; true means the turn angle was negated. Static, so the bias carries
    /// across segments.
    /// </summary>
    private static bool lastLeft = true;

    private double glassPlacePercent = .1;

    /// <summary>
    /// Height of the most recently placed checkpoint glass on this segment.
    /// </summary>
    public float goalY;

    /// <summary>
    /// Count of consecutive same-side turns, updated only when TestingEasierSkips is on.
    /// </summary>
    private static int sameInARow = 0;


    /// <summary>
    /// Must run before any segment places glass, because checkpointList is created only here.
    /// </summary>
    public static void ResetSplineList()
    {
        splineList = new List<StageSplineController>();
        checkpointList = new List<GameObject>();
    }



    private void Awake()
    {

    }

    // Use this for initialization
    void Start () {
        stage = DataManager.GetStage();
        pointsSinceLastThin = 200;
        if (StageDataGenerator.GetNumberThins() > 0)
        {
            // Integer division, for example 25 points and 2 thins gives (25-5)/2 = 10 points
            // between thins.
            pointsSinceLastThin = (StageDataGenerator.GetNumPoints()-5)/ StageDataGenerator.GetNumberThins(); //end 5 before end
        }
        //each splien keeps track of how many more points till a thin gets generated
        print("Thins next in: "+pointsSinceLastThin);
        // Start registers into this list, so it is created here if nothing has made it yet.
        if (splineList == null)
        {
            splineList = new List<StageSplineController>();
        }
        Material tmpMaterial = ChallengeManager.GetCurrentRoad();
        GetComponent<MeshRenderer>().material = tmpMaterial;
        if (!ChallengeManager.IsCurrentRoadPremium())
        {
            // Non-premium roads get a stage-dependent tint on the renderer's material.
            GetComponent<MeshRenderer>().material.color = mc.GetRoadColor(DataManager.GetStage());
        }



        // Sequential id taken from the static counter that Reset sets back to 0.
        splineNumber = SplineCount;
        SplineCount++;
        splineList.Add(this);


        if(ABTestManager.TestingEasy)
        {
            GetComponent<ExtrudeMesh>().scale = new Vector2(4.5f, 0.3f);
        }
        else
        {
            GetComponent<ExtrudeMesh>().scale = new Vector2(3.9f, 0.3f);
        }

    }
    /// <summary>
    /// Pushes the current road material onto every registered segment and retints non-premium ones,
    /// matching what Start does.
    /// </summary>
    public static void RefreshRoadSkin()
    {
        Material tmpMaterial = ChallengeManager.GetCurrentRoad();

        foreach (StageSplineController spline in splineList)
        {
            spline.gameObject.GetComponent<MeshRenderer>().material = tmpMaterial;
            if (!ChallengeManager.IsCurrentRoadPremium())
            {
                spline.gameObject.GetComponent<MeshRenderer>().material.color = spline.mc.GetRoadColor(DataManager.GetStage());
            }
        }
    }
    /// <summary>
    /// Swaps the material on every glass placed since the last ResetSplineList.
    /// </summary>
    public static void RefreshCheckpoints()
    {
        Material tmpMaterial = ChallengeManager.GetCurrentGlass();

        foreach (GameObject checkpoint in checkpointList)
        {
            checkpoint.GetComponent<MeshRenderer>().material = tmpMaterial;
        }
    }

    /// <summary>
    /// Restores the shared generation state for a new run. Thickness restarts at 3 so the first
    /// segment begins wide, and the first turn side is picked at random. checkpointList and
    /// sameInARow are left as they are.
    /// </summary>
    public static void Reset()
    {
        SplineCount = 0;
        pointsSinceLastThin = 200;
        if (StageDataGenerator.GetNumberThins() > 0)
        {
            pointsSinceLastThin = (StageDataGenerator.GetNumPoints() - 5) / StageDataGenerator.GetNumberThins(); //end 5 before end
        }
        thinness = 0.5f;
        thickness = 3f;
        splineList = new List<StageSplineController>();
        LastIndex = 0;
        pointDist = 15f;
        numCheckpoints = 0;

        samePercent = 0.6f;
        // With easier skips, the keep-side chance starts at 0.95, which is already above the 0.75
        // ramp limit in InitializePoints.
        if(ABTestManager.TestingEasierSkips)
        {
            samePercent = 0.95f;
        }
        
        if (UnityEngine.Random.value > .5f)
        {
            lastLeft = false;
        }
        else
        {
            lastLeft = true;
        }
	}
	
	// Update is called once per frame
	void Update () {

	}

    /// <summary>
    /// Lays out the segment from start points p0 and p1 with normals n0 and n1. It adds an
    /// extension point 20 units past p1, then random points stepping forward and down, then three
    /// short trailing points. It hands these to the spline before placing glass and coins.
    /// </summary>
    public void InitializePoints(Vector3 p0, Vector3 p1, Vector3 n0, Vector3 n1, bool isGap = true)
    {
        int num = 20;
        
        num = StageDataGenerator.GetNumPoints();
        // Room for the num generated points plus the three trailing ones.
        SplinePoint[] points = new SplinePoint[num+3];
        List<SplinePoint> pointList = new List<SplinePoint>();
        Vector3 curWind = Vector3.zero;
        float sign = UnityEngine.Random.value;
        if (sign < 0.5f)
        {
            sign = -1;
        }
        else
            sign = 1;
        // The start points sit 0.01 above the given positions, and curWind stays zero.
        points[0] = new SplinePoint(p0 + Vector3.up * 0.01f + curWind);
        points[1] = new SplinePoint(p1 + Vector3.up * 0.01f + curWind);
        points[0].normal = n0;
        points[1].normal = n1;


        Vector3 extension = p1 - p0;
        extension.Normalize();
        points[2] = new SplinePoint(p1 + extension * 20 + Vector3.up * 0.01f + curWind);
        points[2].normal = n1;


        // After Reset (thickness 3), sizes run 3, 2 and 1.5 for points 0-2. They then go 1.5, 1.3
        // and 1.1, and 1.0 from then on.
        points[0].size = thickness;
        thickness--;
        if (thickness <= 1.0f)
            thickness = 1.0f;
        points[1].size = thickness;
        thickness -= 0.5f;
        if (thickness <= 1.0f)
            thickness = 1.0f;
        points[2].size = thickness;

        for (int i = 3; i < num; i++)
        {
            if (ABTestManager.TestingThins)
                pointsSinceLastThin--;
            // skip forces a straight step, so the road does not turn while a thin is due or in
            // progress.
            bool skip = (pointsSinceLastThin <= 0);
            if (nextIsThin >= 0)
                skip = true;

            // All branches here use a turn bound of 0.5. Below, the countdown values 1 and -2 use
            // maxTurnAngle instead.
            if (i<=4)
            {
                if (nextIsThin == 0)
                {
                    points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, 0.5f, skip, true, false));
                }
                else if (nextIsThin == 2)
                {
                    points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, 0.5f, skip, true, false));
                }
                else
                {
                    if (nextIsThin == -1)
                    {
                        points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, 0.5f, skip, false, false));
                    }
                    else
                    {
                        bool force = false;
                        if (nextIsThin == 1 || nextIsThin == 2)
                            force = true;
                        points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, 0.5f, skip, false, force));
                    }
                }
            }
            else
            {
                if (nextIsThin == 0)
                {
                    points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, 0.5f, skip, true, false));
                }
                else if (nextIsThin == 2)
                {
                    points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, 0.5f, skip, true, false));
                }
                else
                {
                    if (nextIsThin == -1)
                    {
                        points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, 0.5f, skip, false, false));
                    }
                    else
                    {
                        bool force = false;
                        if (nextIsThin == 1 || nextIsThin == 2)
                            force = true;
                            points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, maxTurnAngle, skip, false, force));
                    }
                }
            }

            // Size follows the shared thickness ramp, and thin points override it just below.
            points[i].size = thickness;

            thickness -= 0.2f;
            if (thickness <= 1.0f)
                thickness = 1f;

            // Only countdown values 2 and 1 are thin; 0 is the straight lead-out at normal width.
            if(nextIsThin > 0 && nextIsThin < 3)
            {
                points[i].size = thinness;
            }


            // Triggering restarts the spacing (at least 10, otherwise a random 10 to 14) and steps
            // thinness down by 0.1 toward 0.3. In the last four points nothing triggers, so the
            // counter stays due and the remaining steps stay straight. The counter only counts
            // down under TestingThins.
            if (pointsSinceLastThin <= 0 && i < num-4) //dont generate if this spline is almost over.
            {
                pointsSinceLastThin = 200;
                if (StageDataGenerator.GetNumberThins() > 0)
                {
                    pointsSinceLastThin = (StageDataGenerator.GetNumPoints() - 5) / StageDataGenerator.GetNumberThins(); //end 5 before end
                    if (pointsSinceLastThin < 10)
                        pointsSinceLastThin = UnityEngine.Random.Range(10, 15);
                }
                // If thinness has fallen below 0.3, the spacing still resets but no thin section
                // starts.
                if (thinness >= 0.3f)
                {
                    nextIsThin = 3;
                }

                if (thinness > 0.3f)
                    thinness-=0.1f;
                else
                    thinness = 0.3f;
            }
            // Decrementing stops at -2, the resting value.
            if (nextIsThin > -2)
                nextIsThin--;

            // Static ramp across points and segments: 0.6, 0.66, 0.72, 0.78, then it stops rising.
            if (samePercent < 0.75f)
                samePercent += 0.06f;
        }
        
        // LAST 3
        Vector3 backVector = points[num-1].position - points[num-2].position;
        // The trailing points extend the final direction, including its downward slope, by 1, 2
        // and 3 units at the last thickness.
        backVector.Normalize();
        points[num] = new SplinePoint(backVector + points[num-1].position);
        points[num + 1] = new SplinePoint(backVector * 2 + points[num - 1].position);
        points[num + 2] = new SplinePoint(backVector * 3 + points[num - 1].position);

        points[num].size = thickness;
        points[num+1].size = thickness;
        points[num + 2].size = thickness;


        // Normals

        for (int i = 3; i < num-1; i++)
        {
            // Interior points bank through ResolveRotations using their neighbours; points 0-2
            // keep the given normals.
            points[i].normal = ResolveRotations(points[i-1].position, points[i].position, points[i+1].position);
        }

        points[num].normal = points[num-1].normal;
        points[num + 1].normal = points[num - 1].normal;
        points[num + 2].normal = points[num - 1].normal;

        // World-space points are handed to the spline computer.
        sc.SetPoints(points, SplineComputer.Space.World);
        lastPoint = points[num].position;

        SetGlass();
        if (ABTestManager.TestingCurrency)
        {
            SetCoins();
        }

	}
    /// <summary>
    /// Finds which segment a world position lies on and returns a target 0.025 further along it in
    /// spline percent.
    /// </summary>
    public static Vector3 GetNextPoint(Vector3 currentPoint)
    {
        int splineIndex = 0;
        // Searches from the newest segment down. A segment matches when the position, lowered by
        // 0.3, lies between the heights of its first and last points. Index LastIndex is never
        // tested, and 0 is used when nothing matches.
        for (int i = splineList.Count-1; i > LastIndex; i--)
        {
            float VehicleY = currentPoint.y - 0.3f;
            SplinePoint startPoint = splineList[i].sc.GetPoint(0, SplineComputer.Space.World);
            if (VehicleY < startPoint.position.y)
            {
                SplinePoint endPoint = splineList[i].sc.GetPoint(splineList[i].sc.pointCount - 1, SplineComputer.Space.World);
                if (VehicleY > endPoint.position.y)
                {
                    splineIndex = i;
                    break;
                }
            }
        }
        // Percent of the closest point on the chosen segment, within 0 to 1.
        double t = splineList[splineIndex].sc.Project(currentPoint, 3, 0, 1);

        // Past 0.925, the target jumps to point 2 of the next segment, the end of that segment's
        // straight extension.
        if (t + 0.025 > 0.95)
            return splineList[splineIndex + 1].sc.GetPoint(2, SplineComputer.Space.World).position;

        return splineList[splineIndex].sc.EvaluatePosition(t + 0.025);
    }
    private void DistributedSetGlass(double i)
    {

        SplineResult eval = sc.Evaluate(i);
        // Sizes of 0.95 or less mean a thin part, so thin sections get no glass.
        if(eval.size > 0.95f)
        {
            GameObject tmp;
            // Lifted 0.66 above the road and tilted -90 degrees about the spline's local x axis.
            tmp = Instantiate(glass, eval.position + Vector3.up * 0.16f + Vector3.up * 0.5f, eval.rotation * Quaternion.Euler(-90f, 0f, 0f), null);
            tmp.transform.localScale *= 0.9f;
            numCheckpoints++;
            checkpointList.Add(tmp);

            tmp.GetComponent<MeshRenderer>().material = ChallengeManager.GetCurrentGlass();

            // After SetGlass, this is the height of the last glass placed.
            goalY = tmp.transform.position.y;

        }
    }
    private void SetGlass()
    {
        if(ABTestManager.TestingScoring)
        {
            // Places glass at 0.1, 0.3, 0.5 and 0.7; without the scoring test, a single glass goes
            // near the end at 0.97.
            for (double i = 0.1; i < 0.9; i += 0.2)
            {
                DistributedSetGlass(i);
            }
        }
        else
        {
            DistributedSetGlass(0.97);
        }
    }

    private void DistributeCoin(double i)
    {

        // Skipped on thin parts, like the glass; the coin sits 1.62 above the road.
        SplineResult eval = sc.Evaluate(i);
        if (eval.size > 0.95f)
        {
            GameObject tmp;
            tmp = Instantiate(coin, eval.position + Vector3.up * 0.12f + Vector3.up * 1.5f, eval.rotation * Quaternion.Euler(0f, 0f, 0f), null);
        }
    }
    private void SetCoins()
    {
        // Walks 11 slots from 0.17 to 0.77. Each slot has a 60% chance of coins: 65% of those are
        // a row of 3 to 6 coins, the rest a single coin.
        for (double i = 0.17; i < 0.8; i+=0.06)
        {
            if(UnityEngine.Random.value > .4f)
            {
                if (UnityEngine.Random.value > .35f)
                {
                    int num = UnityEngine.Random.Range(3, 7);
                    for (int j = 0; j < num; j++)
                    {
                        // A row is spaced 0.006 apart near i; for example, num 4 gives i+0.012,
                        // i+0.006, i and i-0.006.
                        DistributeCoin(i+  (num/2f)*.006f - j* .006f);
                    }
                }
                else
                {
                    DistributeCoin(i);
                }

            }

        }
    }


    /// <summary>
    /// Returns the next road point: a step in the XZ plane at a random turn from the heading
    /// previous2-&gt;previous, plus a drop of 5 to 7. forceStraight zeroes the turn, forceSmall
    /// sets step 1 with drop 0.5, and forceLong sets step 23.
    /// </summary>
    private Vector3 GetNextPoint(Vector3 previous, Vector3 previous2, float maxAngle = Mathf.PI/2, bool forceStraight = false, bool forceSmall = false, bool forceLong = false)
    {
        // angle starting at center
        float startingAngle = Mathf.Atan2(previous.z - previous2.z, previous.x - previous2.x);
        // desired radius of point
        float distance = 15;
        float yDrop = UnityEngine.Random.Range(5f, 7f);
        if (forceSmall)
        {
            distance = 1;
            yDrop = 0.5f;
        }
        if (forceLong)
            distance = 23f;
        // full distribution angle
        float t = 0.5f;
        if (ABTestManager.TestingEasierSkips)
            t = 0.65f;
        // The turn magnitude is at least 0.5, or 0.65 with easier skips. With maxAngle 0.5 it
        // stays between 0.5 and 0.65.
        float randomAngle = UnityEngine.Random.Range(t, maxAngle);

        // The side logic below still runs on straight steps, so lastLeft keeps updating.
        if (forceStraight)
        {
            randomAngle = 0;
        }

        if(ABTestManager.TestingEasierSkips)
        {
            float samePerc;
            samePerc = samePercent;
            // After more than three same-side turns, the keep-side chance drops to 0.6, which
            // breaks long runs when samePercent is 0.95.
            if (sameInARow > 3)
                samePerc = .6f;

            // A negative angle is the lastLeft side, and the turn stays on the previous side with
            // chance samePerc.
            if (lastLeft == true)
            {
                if (UnityEngine.Random.value < samePerc) //same percent
                {
                    randomAngle *= -1;
                    lastLeft = true;
                    sameInARow++;
                }
                else
                {
                    lastLeft = false;
                    sameInARow = 0;
                }
            }
            else
            {
                if (UnityEngine.Random.value < samePerc)
                {
                    lastLeft = false;
                    sameInARow++;
                }
                else
                {
                    lastLeft = true;
                    randomAngle *= -1;
                    sameInARow = 0;
                }
            }
        }
        else
        {
            // Either side is kept with chance samePercent. From lastLeft the angle stays negated;
            // from the other side it becomes negated with chance 1 - samePercent.
            if (lastLeft == true)
            {
                if (UnityEngine.Random.value < samePercent) //same percent
                {
                    randomAngle *= -1;
                    lastLeft = true;
                }
                else
                {
                    lastLeft = false;
                }
            }
            else
            {
                if (UnityEngine.Random.value < (1 - samePercent))
                {
                    randomAngle *= -1;
                    lastLeft = true;
                }
                else
                    lastLeft = false;
            }
        }

        // The turn is relative to the heading. For example, heading 0 and turn -0.6 give an x,z
        // step of about (12.4, -8.5) at distance 15.
        randomAngle += startingAngle;
            
        float xAdd = distance * Mathf.Cos(randomAngle);
        float zAdd = distance * Mathf.Sin(randomAngle);

        Vector3 ret = new Vector3(previous.x + xAdd, previous.y - yDrop, previous.z + zAdd);
        return ret;
    }

    /// <summary>
    /// Builds a normal. The offset of p2 from its nearest point on chord p1-p3 shows the outside of
    /// the bend, and up is rotated at most 20 degrees away from it, banking the road inward.
    /// </summary>
    private Vector3 ResolveRotations(Vector3 p1, Vector3 p2, Vector3 p3)
    {
        Vector3 projection = Math3d.ProjectPointOnLineSegment(p1, p3, p2);
        Vector3 ret = Quaternion.RotateTowards(Quaternion.identity, Quaternion.FromToRotation((p2 - projection).normalized, Vector3.up), 20f) * Vector3.up;
        return ret;
    }
}
