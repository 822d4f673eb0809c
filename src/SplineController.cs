/*
 * Builds and decorates the downhill road segments of a generated track, with one SplineComputer
 * per component. Each instance adds itself to a shared static list on Start. InitializePoints then
 * lays out 23 spline points from two seed points, choosing random turns, drops, widths and narrow
 * stretches from static state that carries over from one segment to the next. It finally places
 * checkpoint glass and optional coins on the finished spline. Reset and ResetSplineList clear that
 * state for a new track, and the static GetNextPoint looks slightly ahead along whichever
 * registered segment spans a given height.
 */
using System.Collections.Generic;
using UnityEngine;
using Dreamteck.Splines;

public class SplineController : MonoBehaviour {
    /// <summary>
    /// Upper bound, in radians, for the random turn of generated points from index 5 on.
    /// </summary>
    private float maxTurnAngle = 1.1219975f;

    public SplineComputer sc;
    public MaterialController mc;
    public GameObject glass;
    public GameObject coin;
    public static float pointDist;
    /// <summary>
    /// Running checkpoint count across all segments; each new checkpoint is numbered one above it,
    /// and then the count goes up.
    /// </summary>
    public static int numCheckpoints;
    private Vector3 lastPoint;
    /// <summary>
    /// Number of segments started since Reset, handed out as each new segment's splineNumber.
    /// </summary>
    private static int SplineCount;
    /// <summary>
    /// Exclusive lower bound of the height search in the static GetNextPoint; Reset sets it to 0.
    /// </summary>
    private static int LastIndex;
    private static List<SplineController> splineList;
    private static List<Checkpoint> checkpointList;
    private Vector3 gapGlassPoint;
    private Vector3 gapGlassDirection;
    public GameObject glassMidair;
    public int splineNumber;

    /// <summary>
    /// checkpointList is created only here, so this must run before any segment places glass.
    /// </summary>
    public static void ResetSplineList()
    {
        splineList = new List<SplineController>();
        checkpointList = new List<Checkpoint>();
    }

    void Awake() {

    }

    // Use this for initialization
    void Start() {
        // Start may run before any reset has created the list.
        if (splineList == null) {
            splineList = new List<SplineController>();
        }

        Material m = ChallengeManager.GetCurrentRoad();
        GetComponent<MeshRenderer>().material = m;
        if (!ChallengeManager.IsCurrentRoadPremium()) {
            // Halving gives consecutive pairs of segments one colour: segments 0 and 1 use colour
            // 0, and 2 and 3 use colour 1. Premium roads keep their material's own colour.
            GetComponent<MeshRenderer>().material.color = mc.GetRoadColor(Mathf.FloorToInt(SplineCount/2f));
        }

        // Read before the increment, so numbers are 0-based in creation order; RefreshRoadSkin
        // reuses them.
        splineNumber = SplineCount;
        SplineCount++;
        splineList.Add(this);

        // Extrusion width is 4.5 under the easy test and 3.9 otherwise; 0.3 is the height.
        if (ABTestManager.TestingEasy) {
            GetComponent<ExtrudeMesh>().scale = new Vector2(4.5f, 0.3f);
        } else {
            GetComponent<ExtrudeMesh>().scale = new Vector2(3.9f, 0.3f);
        }
    }

    /// <summary>
    /// Reapplies the current road material to every registered segment and recomputes the per-pair
    /// colour from splineNumber, as Start does.
    /// </summary>
    public static void RefreshRoadSkin()
    {
        Material m = ChallengeManager.GetCurrentRoad();
        foreach (SplineController sc in splineList) {
            sc.gameObject.GetComponent<MeshRenderer>().material = m;
            if (!ChallengeManager.IsCurrentRoadPremium()) {
                sc.gameObject.GetComponent<MeshRenderer>().material.color = sc.mc.GetRoadColor(Mathf.FloorToInt(sc.splineNumber/2f));
            }
        }
    }

    /// <summary>
    /// Reskins every checkpoint collected by DistributedSetGlass.
    /// </summary>
    public static void RefreshCheckpoints()
    {
        Material m = ChallengeManager.GetCurrentGlass();
        foreach (Checkpoint c in checkpointList) {
            c.gameObject.GetComponent<MeshRenderer>().material = m;
        }
    }


    /// <summary>
    /// thickness 3 makes the first segment start wide and taper, thinness 0.5 is the first narrow
    /// width, and the first turn side is random.
    /// </summary>
    public static void Reset()
    {
        SplineCount = 0;
        pointsSinceLastThin = 30;
        thinness = 0.5f;
        thickness = 3f;
        splineList = new List<SplineController>();
        LastIndex = 0;
        pointDist = 15f;
        numCheckpoints = 0;
        // samePercent is the chance that a turn repeats the previous side.
        samePercent = 0.6f;
        if (ABTestManager.TestingEasierSkips) {
            samePercent = 0.95f;
        }

        if (Random.value > 0.5f) {
            lastLeft = false;
        } else {
            lastLeft = true;
        }
    }

    // Update is called once per frame
    void Update() {
    }

    /// <summary>
    /// Point 2 runs 20 units straight on from the seeds, points 3 to 19 come from the random
    /// GetNextPoint, and points 20 to 22 lie 1, 2 and 3 units further along the last direction.
    /// Call in track order, since width, the narrowing countdown and turn side are static and
    /// continue from the previous segment.
    /// </summary>
    public void InitializePoints(Vector3 p0, Vector3 p1, Vector3 n0, Vector3 n1, bool isGap = true) {

        // Gives the camera this segment's starting height.
        CameraController.instance.AddBoundary(p0.y);
        int numPoints = 20;
        SplinePoint[] points = new SplinePoint[numPoints + 3];
        List<SplinePoint> pointList = new List<SplinePoint>();
        Vector3 gapMultiplier = Vector3.zero;
        float offsetAdjustment = Random.value;
        if (offsetAdjustment < 0.5f) {
            offsetAdjustment = -1f;
        } else {
            offsetAdjustment = 1f;
        }

        gapGlassPoint = Vector3.zero;
        gapGlassDirection = Vector3.one;
        // A gap segment is moved as a whole: 28 units along the incoming direction turned up to 30
        // degrees either way, and 20 units down. The midair glass sits halfway across the jump and
        // faces along the offset. Otherwise gapGlassPoint stays zero, and SetGlass uses that to
        // skip it.
        if (isGap && ABTestManager.TestingFallingPlatforms) {
            Quaternion rotation1 = Quaternion.Euler(0, Random.Range(30f, -30f), 0);
            gapMultiplier = rotation1 * (((p1 - p0).normalized) * 28) - Vector3.up * 20;
            gapGlassPoint = p1 + gapMultiplier / 2;
            gapGlassDirection = gapGlassPoint - p1;
        }
        // The 0.01 lift puts the surface just above the seed points.
        points[0] = new SplinePoint(p0 + Vector3.up * 0.01f + gapMultiplier);
        points[1] = new SplinePoint(p1 + Vector3.up * 0.01f + gapMultiplier);
        points[0].normal = n0;
        points[1].normal = n1;
        Vector3 dir = (p1 - p0);
        dir.Normalize();
        points[2] = new SplinePoint(p1 + dir * 20 + Vector3.up * 0.01f + gapMultiplier);

        points[2].normal = n1;
        // Width tapers from the carried-over thickness: after Reset, sizes go 3, 2, 1.5, then 1.3
        // and 1.1, then stay at the floor of 1, also in later segments.
        points[0].size = thickness;
        thickness--;
        if (thickness <= 1) {
            thickness = 1;
        }
        points[1].size = thickness;
        thickness -= 0.5f;
        if (thickness <= 1) {
            thickness = 1;
        }
        points[2].size = thickness;
        for (int i = 3; i < numPoints; i++) {
            if (ABTestManager.TestingThins) {
                pointsSinceLastThin--;
            }
            bool forceStraight = false;
            // Straight while a narrow stretch is pending or running. The countdown only runs under
            // the thins test. Because it is static, a countdown that expires in the last four
            // points keeps the rest of this segment straight and starts the stretch early in the
            // next one.
            if ((pointsSinceLastThin <= 0) || (nextIsThin >= 0)) {
                forceStraight = true;
            }
            // The first two generated points turn at most 0.5 radians, easing out of the straight
            // lead-in.
            if (i <= 4) {
                if (nextIsThin == 0) {
                    points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, 0.5f, forceStraight, true, false));
                } else if (nextIsThin == 2) {
                    points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, 0.5f, forceStraight, true, false));
                } else if (nextIsThin == -1) {
                    points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, 0.5f, forceStraight, false, false));
                } else {
                    // Reached with nextIsThin 1, the long straight middle of a narrow stretch, or
                    // -2, an ordinary point.
                    bool doLong = nextIsThin == 1 || nextIsThin == 2;
                    points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, 0.5f, forceStraight, false, doLong));
                }

            } else {
                if (nextIsThin == 0) {
                    points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, 0.5f, forceStraight, true, false));
                } else if (nextIsThin == 2) {
                    points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, 0.5f, forceStraight, true, false));
                } else if (nextIsThin == -1) {
                    points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, 0.5f, forceStraight, false, false));
                } else {
                    bool doLong = nextIsThin == 1 || nextIsThin == 2;
                    points[i] = new SplinePoint(GetNextPoint(points[i - 1].position, points[i - 2].position, maxTurnAngle, forceStraight, false, doLong));
                }
            }
            points[i].size = thickness;
            thickness -= 0.2f;
            if (thickness <= 1) {
                thickness = 1;
            }
            // Values 1 and 2 mark the two points drawn at the narrow width.
            if (nextIsThin > 0 && nextIsThin < 3) {
                points[i].size = thinness;
            }
            // When the countdown hits zero, nextIsThin becomes 3 and is decremented at once. The
            // next three points are straight: 2 is 1 unit, 1 is 23 units and 0 is 1 unit long. At
            // -1 the turn is capped at 0.5, and at -2 normal turns resume. Starting only before i
            // 16 lets the three points fit in this segment. thinness narrows by 0.1 per stretch,
            // 0.5 then 0.4, and never goes below 0.3.
            if ((pointsSinceLastThin <= 0) && (i < numPoints - 4)) {
                // The next stretch comes 10 to 21 points later, since the integer upper bound is
                // excluded.
                pointsSinceLastThin = Random.Range(10, 22);
                if (thinness >= 0.3f) {
                    nextIsThin = 3;
                }
                if (thinness > 0.3f) {
                    thinness = thinness - 0.1f;
                } else {
                    thinness = 0.3f;
                }

            }
            if (nextIsThin > -2) {
                nextIsThin--;
            }
            // Rises 0.6, 0.66, 0.72, 0.78, then stops.
            if (samePercent < 0.75f) {
                samePercent += 0.06f;
            }
        }
        Vector3 dirLast = points[numPoints - 1].position - points[numPoints - 2].position;
        dirLast.Normalize();
        points[numPoints] = new SplinePoint(dirLast + points[numPoints - 1].position);
        points[numPoints + 1] = new SplinePoint(dirLast * 2 + points[numPoints - 1].position);
        points[numPoints + 2] = new SplinePoint(dirLast * 3 + points[numPoints - 1].position);
        points[numPoints].size = thickness;
        points[numPoints + 1].size = thickness;
        points[numPoints + 2].size = thickness;



        // Banks points 3 through 18 from their neighbours; points 0 to 2 keep the supplied
        // normals.
        for (int i = 3; i < numPoints - 1; i++) {
            points[i].normal = ResolveRotations(points[i - 1].position, points[i].position, points[i + 1].position);
        }
        points[numPoints].normal = points[numPoints - 1].normal;
        points[numPoints + 1].normal = points[numPoints - 1].normal;
        points[numPoints + 2].normal = points[numPoints - 1].normal;


        sc.SetPoints(points, SplineComputer.Space.World);
        lastPoint = points[numPoints].position;
        SetGlass();

        if (ABTestManager.TestingCurrency) {
            SetCoins();
        }
        
    }

    /// <summary>
    /// Picks the newest registered segment whose height span holds the point, checking indices
    /// above LastIndex and falling back to index 0. It then returns a position 0.025 further along
    /// it.
    /// </summary>
    public static Vector3 GetNextPoint(Vector3 currentPoint)
    {
        int splineIndex = 0;
        for (int i = splineList.Count - 1; i > LastIndex; i--) {
            // Segments run downhill, so the start point is above the end point and the test
            // brackets the point's height less 0.3.
            if (currentPoint.y - .3f < splineList[i].sc.GetPoint(0, SplineComputer.Space.World).position.y) {
                if (currentPoint.y - .3f > splineList[i].sc.GetPoint(splineList[i].sc.pointCount - 1, SplineComputer.Space.World).position.y) {
                    splineIndex = i;
                    break;
                }
            }
        }

        double t = splineList[splineIndex].sc.Project(currentPoint, 3, 0, 1);

        // For example, t 0.93 gives 0.955, which is past 0.95, so the result is point 2 of the
        // next segment, the end of its straight lead-in.
        if (t + 0.025 > 0.95) {
            return splineList[splineIndex+1].sc.GetPoint(2, SplineComputer.Space.World).position;
        } else {
            return splineList[splineIndex].sc.EvaluatePosition(t + 0.025);
        }


        
    }

    void DistributedSetGlass(double i)
    {
        SplineResult point = sc.Evaluate(i);
        // Narrow stretches are at most 0.5 wide and get no checkpoint, while normal road is at
        // least 1.
        if (point.size > 0.95f) {
            GameObject g = Instantiate(glass, point.position + Vector3.up * 0.16f + Vector3.up * 0.5f,
                point.rotation * Quaternion.Euler(-90, 0, 0));
            g.GetComponent<Checkpoint>().Set(numCheckpoints + 1);
            g.transform.localScale *= 0.9f;
            numCheckpoints++;
            checkpointList.Add(g.GetComponent<Checkpoint>());
            g.GetComponent<MeshRenderer>().material = ChallengeManager.GetCurrentGlass();
        } else {
        }
    }

    /// <summary>
    /// Under the scoring test glass goes at 0.1, 0.3, 0.5 and 0.7. Otherwise it goes at 0.1, 0.28,
    /// 0.46, 0.64 and 0.82, plus the midair glass on gap segments.
    /// </summary>
    void SetGlass() {
        if (ABTestManager.TestingScoring) {
            for (double i = 0.1; i < 0.9; i += 0.2) {
                DistributedSetGlass(i);
            }
        } else {
            if (ABTestManager.TestingFallingPlatforms) {
                if (gapGlassPoint != Vector3.zero) {
                    GameObject g = Instantiate(glassMidair, gapGlassPoint + Vector3.up * 0.16f + Vector3.up * 0.5f + Vector3.up * 0.5f, 
                        Quaternion.LookRotation(gapGlassDirection) *
                        Quaternion.Euler(-90, 0, 0));
                    g.GetComponent<Checkpoint>().Set(numCheckpoints + 1);
                    g.transform.localScale *= 1.2f;
                    g.transform.localPosition += Vector3.up * .3f;
                    numCheckpoints++;
                }
            }

            for (double i = 0.1; i < 0.9; i += 0.18) {
                DistributedSetGlass(i);
            }
        }

        

    }

    /// <summary>
    /// Uses the same width filter as the glass, so coins never sit on narrow stretches.
    /// </summary>
    void DistributeCoin(double i) {
        SplineResult point = sc.Evaluate(i);
        if (point.size > 0.95f) {
            GameObject g = Instantiate(coin, point.position + Vector3.up * 0.12f + Vector3.up * 1.5f,
                point.rotation * Quaternion.Euler(0, 0, 0));

        } else {
        }
    }

    void SetCoins() {
        // Slots lie at 0.17, 0.32, 0.47, 0.62 and 0.77. Each slot gets nothing, a single coin or a
        // run, with chances of one half, one quarter and one quarter.
        for (double i = 0.17; i < 0.8; i += 0.15) {
            if (Random.value > 0.5f) {
                if (Random.value > 0.5f) {
                    int tripleLength = Random.Range(3, 7);
                    for (int T = 0; T < tripleLength; T++) {
                        // A run of 3 to 6 coins is spaced 0.015 apart and centred on i. For
                        // example, length 4 gives offsets 0.03, 0.015, 0 and -0.015.
                        DistributeCoin(i + tripleLength / 2f * 0.015f - T * 0.015f);
                    }
                } else {
                    DistributeCoin(i);
                }
                
            }
        }

    }

    static float samePercent = 0.6f;//for easier skips
    /// <summary>
    /// Points left before the next narrow stretch.
    /// </summary>
    static int pointsSinceLastThin = 30;

    /// <summary>
    /// These initial values differ from Reset's 0.5 and 3, which apply to every reset track.
    /// </summary>
    static float thinness = 0.4f;
    static float thickness = 1f;
    /// <summary>
    /// True when the previous turn used the negated angle.
    /// </summary>
    static bool lastLeft = true;

    /// <summary>
    /// The new point lies a fixed distance from previous, in the heading of previous2 to previous
    /// turned by a random angle, and drops 5 to 7 units. This updates the static turn-side state on
    /// every call.
    /// </summary>
    Vector3 GetNextPoint(Vector3 previous, Vector3 previous2, float maxAngle = Mathf.PI / 2, bool forceStraight = false, bool forceSmall = false, bool forceLong = false) {
        float theta = Mathf.Atan2(previous.z - previous2.z, previous.x - previous2.x);

        float distance = 15f;
        float verticalDrop = Random.Range(5f, 7f);
        // forceSmall makes a 1-unit step with a 0.5 drop, and forceLong stretches the step to 23
        // units.
        if (forceSmall) {
            distance = 1f;
            verticalDrop = 0.5f;
        }
        if (forceLong) {
            distance = 23;
        }

        float alpha = 0.5f;
        if (ABTestManager.TestingEasierSkips) {
            alpha = 0.65f;
        }
        // The turn size lies between alpha and maxAngle; with maxAngle 0.5 and alpha 0.5 it is
        // exactly 0.5.
        float newTheta = Random.Range(alpha, maxAngle);
        if (forceStraight) {
            newTheta = 0;
        }

        if (ABTestManager.TestingEasierSkips) {
            float percCurves = samePercent;
            // After more than three same-side turns in a row, the repeat chance falls to 0.6.
            if (sameInARow > 3) {
                percCurves = 0.6f;
            }
            if (lastLeft) {
                if (Random.value < percCurves) {
                    newTheta *= -1;
                    lastLeft = true;
                    sameInARow++;
                } else {
                    lastLeft = false;
                    sameInARow = 0;
                }
            } else {
                if (Random.value < percCurves) {
                    lastLeft = false;
                    sameInARow++;
                } else {
                    lastLeft = true;
                    newTheta *= -1;
                    sameInARow = 0;
                }
            }
        } else {
            if (lastLeft) {
                if (Random.value < samePercent) {
                    newTheta *= -1;
                    lastLeft = true;
                } else {
                    lastLeft = false;
                }
            } else {
                // From the other side the chance to switch is 1 - samePercent, so samePercent is
                // always the chance of repeating.
                if (Random.value < (1 - samePercent)) {
                    newTheta *= -1;
                    lastLeft = true;
                } else {
                    lastLeft = false;
                }
            }
        }

        newTheta = newTheta + theta;

        float xOffset = distance * Mathf.Cos(newTheta);
        float zOffset = distance * Mathf.Sin(newTheta);

        Vector3 newPoint = new Vector3(previous.x + xOffset, previous.y - verticalDrop, previous.z + zOffset);
        return newPoint;
    }
    private static int sameInARow = 0;
    /// <summary>
    /// Projects p2 onto the chord p1 to p3 and takes the rotation that turns p2's offset from the
    /// chord to up. Applied to up, it tilts the normal away from that offset, banking toward the
    /// inside of the bend by at most 20 degrees.
    /// </summary>
    Vector3 ResolveRotations(Vector3 p1, Vector3 p2, Vector3 p3) {
        Vector3 projection = Math3d.ProjectPointOnLineSegment(p1, p3, p2);
        Quaternion rot = Quaternion.FromToRotation((p2 - projection).normalized, Vector3.up);
        return Quaternion.RotateTowards(Quaternion.identity, rot, 20) * Vector3.up;
    }
    private double glassPlacePercent = 0.1;
    /// <summary>
    /// Per instance, so each segment starts at -1 and reaches -2 after its first generated point.
    /// </summary>
    private int nextIsThin = -1;
}
