using UnityEngine;
using Xunit;

/// <summary>
/// One test a job, each playing the start's level from typed commands. Screen pixel
/// (800 + 100 x, 450 + 100 (y - 2)) is world point (x, y) while the camera is at (0, 2).
/// </summary>
public class JobTests
{
    readonly Level level = new Level();

    Vector2 Velocity => level.player.GetComponent<Rigidbody2D>().velocity;

    Dictionary<string, object> Values(GameObject obj) => obj.GetComponent<Animator>().values;

    void Run(params string[] lines)
    {
        foreach (var line in lines)
        {
            level.Run(line);
        }
    }

    static void Near(GameObject obj, float x, float y, float tolerance = .01f)
    {
        var p = obj.transform.position;
        Assert.True(Vector2.Distance(new Vector2(x, y), p) <= tolerance, $"{obj.name} at ({p.x}, {p.y})");
    }

    [Fact]
    public void WalkAndFace()
    {
        Run("hold A", "wait 9");
        Near(level.player, -1, .5f);
        Assert.Equal(-1, level.player.transform.localScale.x);
        Run("hold D", "wait 4");
        Near(level.player, -.5f, .5f);
        Assert.Equal(new Vector2(5, 0), Velocity);
        Assert.Equal(1, level.player.transform.localScale.x);
    }

    [Fact]
    public void JumpAirJumpAndBufferedJump()
    {
        Run("wait 1", "press W");
        Assert.Equal(10, Velocity.y);
        Run("wait 25", "press W");
        Assert.Equal(10, Velocity.y);
        // The third W, just before landing, does nothing in the air but jumps once landed.
        Run("wait 111", "press W");
        Assert.True(Velocity.y < 0);
        Run("wait 10");
        Assert.True(Velocity.y > 0);
        // Landing gave the air jump back.
        Run("wait 25", "press W");
        Assert.Equal(10, Velocity.y);
    }

    [Fact]
    public void WallSlideGivesTwoAirJumps()
    {
        // Off the edge and across the pit, pressing toward the wall.
        Run("hold A", "wait 127", "hold A W", "hold A", "wait 60");
        Assert.Equal(-1, Velocity.y);
        Run("press W");
        Assert.Equal(10, Velocity.y);
        Run("wait 50", "press W");
        Assert.Equal(10, Velocity.y);
        Run("wait 50", "press W");
        Assert.True(Velocity.y < 0);
    }

    [Fact]
    public void PlayerAnimatorFollowsMovement()
    {
        Run("hold D", "wait 5");
        Assert.Equal(5f, Values(level.player)["Speed"]);
        Assert.Equal(0f, Values(level.player)["yVelocity"]);
        Assert.Equal(false, Values(level.player)["isJumping"]);
        Run("hold D W", "wait 3");
        Assert.True((float)Values(level.player)["yVelocity"] > 0);
        Assert.Equal(true, Values(level.player)["isJumping"]);
    }

    [Fact]
    public void AimInSlowMotionAndShootToTheMousePoint()
    {
        Run("wait 30");
        Near(level.circle, -.3f, .8f);
        Run("mouse 300 550", "wait 2", "hold D", "wait 5");
        Assert.Equal(.16f, Time.timeScale);
        Near(level.player, 0, .5f);
        Run("release", "wait 40");
        Near(level.circle, -5, 3);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(.02f, Time.fixedDeltaTime);
    }

    [Fact]
    public void SwapWithTheCircleThenCancelAnAimFromFarOff()
    {
        Run("mouse 200 450", "wait 2", "release", "wait 40", "press E");
        Near(level.player, -6, 2);
        Near(level.circle, 0, .5f);
        Assert.Equal(0, level.circle.GetComponent<TrailRenderer>().positionCount);
        Assert.Equal(true, Values(level.mainCamera)["Shake"]);
        // Released more than distanceForShootable away, the aim is cancelled and the circle comes back.
        Run("mouse 1200 650", "wait 2", "release");
        Assert.Equal(1, Time.timeScale);
        Run("wait 50");
        Near(level.circle, -6.3f, .8f, .1f);
    }

    [Fact]
    public void SwapWithTheBoxNearTheCircle()
    {
        // With nothing movable near the circle, Q swaps nothing and the circle comes back.
        Run("mouse 550 650", "wait 2", "release", "wait 40", "press Q", "wait 40");
        Near(level.player, 0, .5f);
        Near(level.box, 2.5f, 4);
        Assert.False(Values(level.mainCamera).ContainsKey("Shake"));
        Near(level.circle, -.3f, .8f, .1f);
        // Aimed at the box, the shot stops 0.25 short of the ledge's underside (y 3).
        Run("mouse 1050 650", "wait 2", "release");
        Vector2 from = level.circle.transform.position, direction = (new Vector2(2.5f, 4) - from).normalized;
        var stop = from + direction * ((3 - from.y) / direction.y - .25f);
        Run("wait 40");
        Near(level.circle, stop.x, stop.y);
        Run("press Q");
        Near(level.player, 2.5f, 4);
        Near(level.box, 0, .5f);
        Assert.Equal(true, Values(level.mainCamera)["Shake"]);
    }

    [Fact]
    public void ButtonOpensTheDoorWhileTheBoxRestsOnIt()
    {
        Run("mouse 1050 650", "wait 2", "release", "wait 40", "press Q", "wait 2");
        Assert.False(level.door.activeSelf);
        Assert.Equal(true, Values(level.button)["ButtonActive"]);
        // Off the ledge, then swap with the box again so that it leaves the button.
        Run("hold D", "wait 20", "release", "wait 40", "mouse 800 300", "wait 2", "release", "wait 40", "press Q", "wait 2");
        Near(level.player, 0, .5f);
        Assert.True(level.door.activeSelf);
        Assert.Equal(false, Values(level.button)["ButtonActive"]);
    }

    [Fact]
    public void CameraGlidesToTheTriggerBoxTarget()
    {
        Run("hold D", "wait 60");
        Near(level.mainCamera, 0, 2);
        // Out and back in during the glide, for the same target: no second glide.
        Run("hold A", "hold D", "release", "wait 22");
        Near(level.mainCamera, 7, 2, .1f);
        Run("wait 27");
        Assert.Equal(level.cameraTarget.transform.position, level.mainCamera.transform.position);
    }

    [Fact]
    public void DeathBoxRespawnsThePlayerAndTheBox()
    {
        Run("mouse 1050 650", "wait 2", "release", "wait 40", "press Q", "hold D", "wait 65");
        var effect = Assert.Single(level.effects);
        Assert.True(effect.activeSelf);
        Near(effect, 9.1f, .5f, .1f);
        Near(level.player, 0, .5f, .2f);
        Near(level.box, 2.5f, 4);
    }

    [Fact]
    public void CoyoteJumpThenFallBelowMinus50Respawns()
    {
        // A W just after walking off the edge is still a ground jump: the air jump is left.
        Run("hold A", "wait 127", "hold W");
        Assert.True(level.player.transform.position.y < .5f);
        Assert.Equal(10, Velocity.y);
        Run("release", "wait 20", "press W");
        Assert.Equal(10, Velocity.y);
        Run("wait 300");
        Assert.True(Assert.Single(level.effects).transform.position.y < -50);
        Near(level.player, 0, .5f);
    }
}
