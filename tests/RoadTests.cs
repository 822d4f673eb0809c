/*
 * Calls StageDataGenerator and StageSplineController directly in this process, with no HostRun.
 * One test checks point counts and speed by difficulty. The other builds a chunk by hand from a
 * SplineComputer, ExtrudeMesh, MeshCollider and MeshRenderer and checks its points, its goal
 * height and its collider.
 */
using System;
using System.IO;
using Dreamteck.Splines;
using UnityEngine;
using Xunit;

/// <summary>Rules of the stage road, in this process: the game's own generator and chunk, on the engine stand-in.</summary>
[Collection("InProcess")]
public class RoadTests
{
    [Fact]
    public void EarlyStagesAreFixedAndLaterOnesGrowUpToTheSpeedCap()
    {
        // Difficulty 3 gives exactly 35 points, no thin parts and a speed of 0.96.
        StageDataGenerator.GenerateDifficulty(3);
        Assert.Equal(35, StageDataGenerator.GetNumPoints());
        Assert.Equal(0, StageDataGenerator.GetNumberThins());
        Assert.Equal(0.96f, StageDataGenerator.GetSpeed(), 3);

        StageDataGenerator.GenerateDifficulty(12);
        Assert.InRange(StageDataGenerator.GetNumPoints(), 30, 47);
        StageDataGenerator.GenerateDifficulty(60);
        // At difficulty 60 the point count lies from 50 to 99, and the speed is 1.2.
        Assert.InRange(StageDataGenerator.GetNumPoints(), 50, 99);
        Assert.Equal(1.2f, StageDataGenerator.GetSpeed(), 3);
    }

    [Fact]
    public void AChunkDescendsTapersAndEndsInTheGateThatTheBallCanLandOn()
    {
        InProcess.Boot();
        StageDataGenerator.GenerateDifficulty(0);
        StageSplineController.ResetSplineList();
        StageSplineController.Reset();

        // The gate and coin are marked as assets so that they act as templates for the chunk.
        var gate = new GameObject("Gate") { isAsset = true };
        gate.AddComponent<MeshRenderer>();
        var chunk = new GameObject("Chunk") { layer = LayerMask.NameToLayer("spline") };
        var sc = chunk.AddComponent<SplineComputer>();
        chunk.AddComponent<ExtrudeMesh>().scale = new Vector2(3.9f, 0.3f);
        chunk.AddComponent<MeshCollider>();
        chunk.AddComponent<MeshRenderer>();
        var road = chunk.AddComponent<StageSplineController>();
        road.sc = sc;
        road.glass = gate;
        road.coin = new GameObject("Coin") { isAsset = true };
        // The chunk runs 25 forward and drops from y -2 to y -6, with both normals up.
        road.InitializePoints(Vector3.down * 2f, 25f * Vector3.forward + Vector3.down * 6f, Vector3.up, Vector3.up, false);

        var points = sc.GetPoints(SplineComputer.Space.World);
        // The spline has 3 points beyond the generator's count. Its first point has size 3, each
        // later point sits lower, and each later size stays between 1 and the size before it.
        Assert.Equal(StageDataGenerator.GetNumPoints() + 3, points.Length);
        Assert.Equal(3f, points[0].size);
        for (int i = 1; i < points.Length; i++)
        {
            Assert.True(points[i].position.y < points[i - 1].position.y);
            Assert.InRange(points[i].size, 1f, points[i - 1].size);
        }
        // The goal height is the spline's position at 0.97 of its length, raised by 0.66.
        Vector3 goal = sc.Evaluate(0.97).position + Vector3.up * 0.66f;
        Assert.Equal(goal.y, road.goalY, 3);

        Vector3 on = sc.EvaluatePosition(0.5);
        // A 0.5 sphere cast down from 3 above the spline's midpoint must hit the chunk's own
        // collider on the spline layer.
        Assert.True(Physics.SphereCast(on + Vector3.up * 3f, 0.5f, Vector3.down, out RaycastHit hit, 5f, LayerMask.GetMask("spline")));
        Assert.Same(sc.gameObject, hit.collider.gameObject);
        // The same cast 10 units to the right must miss, so the collider does not reach that far
        // sideways.
        Assert.False(Physics.SphereCast(on + Vector3.up * 3f + Vector3.right * 10f, 0.5f, Vector3.down, out _, 5f, LayerMask.GetMask("spline")));
    }
}
