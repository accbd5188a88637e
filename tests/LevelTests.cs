/*
 * Drives the example's Level through xUnit facts, each on a fresh Level from the field
 * initializer, whose constructor clears the engine's object list so no test sees another's scene.
 * Play feeds input lines and fails the test on any line the level rejects. MoveTo places the
 * player, laser or a pickup directly between lines to set up a case without walking there. The
 * shorthand properties read the player's position, velocity, constant force, animator flags and
 * freeze state afresh at each assert. Frames are 0.02 s, so 50 frames make a second in the timing
 * checks.
 */
using UnityEngine;
using Xunit;

// Each test builds the example's level and plays it with input lines as the example reads them. A printed
// velocity is after the physics step, which adds that frame's push of 3 (movementMultiplier / mass * dt).
public class LevelTests
{
    Level level = new Level();
    Vector3 position => level.player.transform.position;
    Vector2 velocity => level.body.velocity;
    Vector2 force => level.player.GetComponent<ConstantForce2D>().force;
    Animator animator => level.player.GetComponent<Animator>();
    bool frozen => level.body.constraints.HasFlag(RigidbodyConstraints2D.FreezePosition);

    void Play(params string[] lines)
    {
        foreach (string line in lines) {
            // Passing the line as the message names the rejected line when a test fails.
            Assert.True(level.Play(line), line);
        }
    }

    /// <summary>
    /// Only the position changes; the velocity stays, so a moved object keeps its motion.
    /// </summary>
    void MoveTo(Transform thing, float x, float y) => thing.position = new Vector3(x, y, 0);

    [Fact]
    public void WalkAndRunAlongTheFloorUpToTheWall()
    {
        Play("30 Horizontal=1");
        // After 30 frames the expected 9 is a top walking speed of 6 plus that frame's push.
        Assert.Equal(6 + 3, velocity.x, 3);
        Assert.Equal(0.5f, position.y, 3);
        Assert.Equal(0, force.y, 3);
        Play("10 Horizontal=1 SlowDown=1");
        // With SlowDown held the expected top speed halves to 3, again plus the frame's push.
        Assert.Equal(3 + 3, velocity.x, 3);
        Play("1");
        // Releasing every axis from 6 expects two factors of 0.7 in one frame: 6 * 0.49 = 2.94.
        Assert.Equal(6 * 0.7f * 0.7f, velocity.x, 3);
        Play("1 Horizontal=-1");
        // Pressing the other way after that: 2.94 * 0.49 - 3 = -1.5594.
        Assert.Equal(6 * 0.49f * 0.49f - 3, velocity.x, 3);

        MoveTo(level.player.transform, 28, 0.5f);
        Play("30 Horizontal=1");
        // The box's right edge stops at the wall face at 30, so its centre rests at 30 - 0.5 =
        // 29.5, with no force pushing on.
        Assert.Equal(29.5f, position.x, 3);
        Assert.Equal(0, force.x, 3);
    }

    [Fact]
    public void JumpLiftsOnceAndReleasingCutsTheRise()
    {
        // The first empty frame lets the player settle on the floor before the jump is pressed.
        Play("1", "1 Jump=1");
        Assert.Equal(5, velocity.y, 3);
        Play("20 Jump=1");
        Assert.Equal(3, velocity.y, 3);
        Play("1");
        // Releasing: 3 * 0.95 - 0.1 = 2.75.
        Assert.Equal(3 * 0.95f - 0.1f, velocity.y, 3);
    }

    [Fact]
    public void CoyoteTimeJumpLeavesTheAirJumpAndLandingRefillsIt()
    {
        // At x -90.3 the 1-wide box still overlaps the floor's left end at -90; five frames
        // walking left carry it off.
        MoveTo(level.player.transform, -90.3f, 0.5f);
        Play("1", "5 Horizontal=-1");
        Assert.True(position.y < 0.5f);
        Play("1 Jump=1");
        Assert.Equal(5, velocity.y, 3);
        Play("60", "1 Jump=1");
        Assert.Equal(5, velocity.y, 3);
        Play("60", "1 Jump=1");
        // A third jump in the air finds none left, so the fall goes on.
        Assert.True(velocity.y < 0);

        level.body.velocity = Vector2.zero;
        MoveTo(level.player.transform, 0, 0.5f);
        Play("10", "55 Jump=1", "1", "1 Jump=1");
        Assert.Equal(5, velocity.y, 3);
    }

    [Fact]
    public void DashFreezesThenMovesTheFacingWayThenLags()
    {
        Play("1", "1 Dash=1");
        Assert.True(frozen);
        Assert.True(animator.GetBool("DashStarted"));
        // Four more frames of build-up while frozen keep x at exactly 0.
        Play("4");
        Assert.Equal(0, position.x);
        Play("1");
        Assert.True(animator.GetBool("DashMoving"));
        Assert.Equal(196, velocity.x, 2);
        Play("5");
        // The dash speed falls from 196 to 176 over five frames, 4 a frame.
        Assert.Equal(176, velocity.x, 2);
        Play("20");
        Assert.False(animator.GetBool("DashStarted") || animator.GetBool("DashMoving"));
    }

    [Fact]
    public void DashAimsByInputInTheBuildUpAndChargesRefillOnTheFloor()
    {
        Play("1", "1 Horizontal=-1", "1", "1 Dash=1", "5");
        Assert.True(velocity.x < -190);
        // Vertical=1 held through the build-up frames aims the dash up.
        Play("40", "1 Dash=1", "4 Vertical=1", "1");
        Assert.InRange(velocity.y, 190, 200);

        level = new Level();
        Play("1", "50 Jump=1", "1 Dash=1", "5");
        Assert.True(velocity.x > 190);
        // A second dash in the air, before landing, is refused.
        Play("30", "1 Dash=1");
        Assert.False(frozen);
        Play("60", "1 Dash=1");
        Assert.True(frozen);
    }

    [Fact]
    public void LaserKnocksThePlayerBack()
    {
        // The laser's box spans x 19.5 to 20.5, so from x 17 the walking player reaches it within
        // the 16 frames.
        MoveTo(level.player.transform, 17, 0.5f);
        Play("1", "16 Horizontal=1");
        Assert.InRange(velocity.x, -60, -30);
        Play("30");
        Assert.True(position.x < 10);
    }

    [Fact]
    public void LaserIgnoresTheFeetAndTheMovingDashAndCancelsTheBuildUp()
    {
        Play("1");
        // The laser then spans y -1.05 to -0.05: it overlaps the feet at y -0.1 to 0 but stays
        // 0.05 below the main box.
        MoveTo(level.laser, 0, -0.55f);
        Play("1");
        Assert.Equal(0, velocity.x);

        MoveTo(level.laser, 20, 0.5f);
        Play("1 Dash=1", "6");
        // 3.7 ahead leaves a gap of 2.7 between the boxes, which the dash closes in its next step
        // at nearly 196 * 0.02 = 3.92 per frame.
        MoveTo(level.laser, position.x + 3.7f, position.y);
        Play("1");
        Assert.True(velocity.x > 100);

        Play("40", "1 Dash=1");
        // 0.8 ahead the boxes overlap by 0.2 during the build-up, while the player is frozen.
        MoveTo(level.laser, position.x + 0.8f, position.y);
        Play("2");
        Assert.False(frozen);
        Assert.False(animator.GetBool("DashStarted"));
        Assert.InRange(velocity.x, -60, -30);
    }

    [Fact]
    public void PickupsGiveTheirUpgradesAndShowTheWin()
    {
        // Eighty frames right carry the player across all three pickups at x 4, 8 and 12.
        Play("1", "80 Horizontal=1");
        Assert.Equal(2, level.player.numberOfAirJumps);
        Assert.Equal(2, level.player.numberOfDashes);
        Assert.Equal(75, level.player.jumpMultiplier);
        Assert.Equal("High jump", level.message.text.text);
        Assert.All(level.pickups, pickup => Assert.False(pickup.gameObject.activeSelf));
        Assert.True(level.winningMessage.activeSelf);
        Play("30", "1 Jump=1");
        // The high jump lifts at 7.5 against the 5 seen in the jump tests.
        Assert.Equal(7.5f, velocity.y, 3);
    }

    [Fact]
    public void PickupTouchedByBothCollidersCountsOnce()
    {
        Play("1");
        // The pickup at (0, 0) spans y -0.25 to 0.25, overlapping both the main box (0 to 1) and
        // the feet (-0.1 to 0), so Physics2D sends two OnTriggerEnter2D messages in one step.
        MoveTo(level.pickups[0].transform, 0, 0);
        Play("1");
        Assert.Equal(2, level.player.numberOfAirJumps);
        Assert.False(level.pickups[0].gameObject.activeSelf);
    }

    [Fact]
    public void MessageFadesOutAndHidesThePanel()
    {
        MoveTo(level.pickups[1].transform, 0, 0.5f);
        Play("1");
        Assert.Equal("Dash", level.message.text.text);
        Assert.Equal(1, level.message.text.color.a);
        Assert.Equal(0.5f, level.message.panelImage.color.a);
        // 225 frames in all is 4.5 s, by when both alphas are expected at half their start.
        Play("224");
        Assert.Equal(0.5f, level.message.text.color.a, 2);
        Assert.Equal(0.25f, level.message.panelImage.color.a, 2);
        Assert.True(level.message.panel.activeSelf);
        // After 251 frames, 5.02 s, the panel is expected hidden.
        Play("26");
        Assert.False(level.message.panel.activeSelf);
        Assert.Equal(0, level.message.text.color.a);
    }

    [Fact]
    public void CameraFollowsByAtMostCamSpeedAndClosesASmallGapExactly()
    {
        Play("1");
        MoveTo(level.player.transform, 4, 0.5f);
        // At x 4 the player's box (3.5 to 4.5) lies inside the camera's (-5 to 5), so the camera
        // stays.
        Play("1");
        Assert.Equal(0, level.camera.position.x);
        MoveTo(level.player.transform, 10, 0.5f);
        Play("1");
        Assert.Equal(0.2f, level.camera.position.x, 4);
        MoveTo(level.player.transform, 5.8f, 0.5f);
        Play("1");
        // At 5.8 the player's left edge, 5.3, is 0.1 past the camera box's right edge, 5.2, less
        // than camSpeed, so the camera closes exactly that gap and ends at 0.3.
        Assert.Equal(0.3f, level.camera.position.x, 4);
    }

    [Fact]
    public void PickupTurnsAndItsParticlesArePushedThenPulled()
    {
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[1];
        ParticleSystem system = level.pickups[0].GetComponent<ParticleSystem>();
        Play("50");
        // 50 frames make 1 s, and the expected turn is 1 degree.
        Assert.Equal(1, level.pickups[0].transform.eulerAngles.z, 3);
        system.GetParticles(particles);
        Assert.Equal(0, particles[0].velocity.magnitude);
        Play("25");
        system.GetParticles(particles);
        // The dot product is the particle's speed away from the centre: 0.05 outward after 75
        // frames.
        Assert.Equal(0.05f, Vector2.Dot(particles[0].velocity, particles[0].position.normalized), 2);
        // Particle 0 lives 2 s, 100 frames, so after 95 it is still the first one read.
        Play("20");
        system.GetParticles(particles);
        Assert.Equal(0.01f, Vector2.Dot(particles[0].velocity, particles[0].position.normalized), 2);
    }

    [Fact]
    public void WinningMessageHidesThreeSecondsAfterItStarts()
    {
        MoveTo(level.pickups[2].transform, 0, 0.5f);
        Play("1");
        Assert.True(level.winningMessage.activeSelf);
        // After 146 frames, 2.92 s, the message still shows; after 156, 3.12 s, it is hidden.
        Play("145");
        Assert.True(level.winningMessage.activeSelf);
        Play("10");
        Assert.False(level.winningMessage.activeSelf);
    }
}
