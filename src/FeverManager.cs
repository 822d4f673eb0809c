/*
 * Counts points up to a fever run and ends it after a set number of finished hops. Crossing
 * pointsToFever in IncPoints starts fever, and calls to IncPoints are ignored while it lasts. Each
 * SetAnimationComplete during fever counts one hop until boostedHops is reached. Fever start and
 * end are both passed to whichever of the stage manager and camera controller exist.
 */
using UnityEngine;

/// <summary>
/// Counts skip points toward fever mode, a few boosted hops with the fever background. Runs only
/// while ABTestManager.TestingFever is set.
/// </summary>
public class FeverManager : MonoBehaviour
{
    public static FeverManager Instance;

    public bool feverModeOn;

    public int pointsToFever = 5;
    public int boostedHops = 3;

    private int points;
    private int hopsDone;

    void Awake()
    {
        Instance = this;
    }

    public void IncPoints(int points)
    {
        if (!ABTestManager.TestingFever || feverModeOn)
            return;

        this.points += points;
        // With pointsToFever 5, calls adding 2, 2 and 2 give totals of 2, 4 and then 6; the third
        // call starts fever and resets the total to 0, so the extra 1 is not kept.
        if (this.points >= pointsToFever)
        {
            this.points = 0;
            hopsDone = 0;
            feverModeOn = true;
            if (StageGameManager.instance != null)
                StageGameManager.instance.StartFeverMode();
            if (CameraController.instance != null)
                CameraController.instance.FeverBackground();
        }
    }

    public void SetAnimationComplete()
    {
        if (!feverModeOn)
            return;

        hopsDone++;
        if (hopsDone >= boostedHops)
        {
            feverModeOn = false;
            if (StageGameManager.instance != null)
                StageGameManager.instance.EndFeverMode();
            if (CameraController.instance != null)
                CameraController.instance.DefaultBackground();
        }
    }
}
