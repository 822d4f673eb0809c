/*
 * Holds difficulty for one stage in static fields. GenerateDifficulty sets them, then the getters
 * return that stage's speed, thin count and point count. Before any call they return 1.0, 0 and
 * 100.
 */
using UnityEngine;

public class StageDataGenerator
{
    private static int numThins;

    private static int stageNum =1;
    private static float speed = 1.0f;
    private static int numPoints = 100;

      

    public static void GenerateDifficulty(int stageNumber)
    {
        stageNum = stageNumber;

        // Stage 10 gives 0.1 + 0.93 = 1.03, and the 1.2 cap applies from stage 27 on.
        speed = Mathf.Min(1.2f, (stageNum/100.0f) + 0.93f);

        if (stageNumber > 5)
        {
            if (Random.Range(0.0f, 1.0f) < 0.1f)
            {
                numThins = 0;
            }
            else
            {
                numThins = Random.Range(4,8);
            }
            Debug.Log("numThins: "+numThins);


            if (stageNum < 20)
            {
                // The integer Random.Range excludes its maximum, so stage 10 gives round(6.67 +
                // 40) = 47 and a count of 30 to 46.
                numPoints = Random.Range(30, Mathf.Min( 100, Mathf.RoundToInt((stageNum / 1.5f) + 40)));
            }
            else
            {
                numPoints = Random.Range(50, Mathf.Min(100, Mathf.RoundToInt(stageNum + 50)));
            }
        }
        else
        {
            numThins = 0;
            // Early stages are fixed and have no thins, so stage 3 gets 35 points.
            numPoints = 20 + (5 * stageNumber);
        }
    }

    public static int GetNumberThins()
    {
        return numThins;
    }

    public static float GetSpeed()
    {
        return speed;
    }

    public static int GetNumPoints()
    {
        return numPoints;
    }
}
