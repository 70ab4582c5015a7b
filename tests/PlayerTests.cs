/*
 * Checks the player in the game scene: arrival on the ground, walking, running, jumping, flying,
 * the camera toggle, saved position and level, recovery from inside the ground, the ground test
 * and chunk tracking. Each test enters through EnterGame, drives input with text commands through
 * GameRun, and reads the player's transform, state and prefs. On flat ground the player rests at a
 * height of 6, which most tests use as the on-ground reference.
 */
using System.Collections.Generic;
using UnityEngine;
using Voxel.Math;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// Waits one second after loading so chunks exist and the player has settled before any
    /// assertion.
    /// </summary>
    static Player EnterGame(GameRun run)
    {
        run.Load("game").Type("wait 1");
        return GameRun.The<Player>();
    }

    [Fact]
    public void PlayReachesTheGameWithThePlayerOnTheGround()
    {
        using (var run = new GameRun())
        {
            // With FirstEnter set to 1, Play leads to the game; 1.5 seconds covers the load and
            // the fall onto the ground.
            Pref.SetInt("FirstEnter", 1);
            run.Load("welcome").Type("click Play", "wait 1.5");
            var player = GameRun.The<Player>();
            Assert.Equal(6, player.transform.position.y, 2);
            Assert.True(player.CheckGround());
            // The chunk with corner (-16, -16) lies around the start point, so its presence shows
            // nearby chunks were loaded.
            Assert.True(GameRun.The<ChunkManager>().Index.ContainsKey(new Vector2i(-16, -16)));
            run.NoErrors();
        }
    }

    [Fact]
    public void TheJoystickAndTheKeysWalkAndRunSwitchesTheSpeed()
    {
        using (var run = new GameRun())
        {
            var player = EnterGame(run);
            var controller = player.GetComponent<PlayerController>();
            // Dragging the joystick up by 200 walks along +z for half a second.
            run.Type("press Joystick", "drag Joystick 0 200", "wait 0.5", "release Joystick");
            var walked = player.transform.position.z;
            Assert.True(walked > 2, "walked " + walked);
            run.Type("click Run");
            Assert.Equal(PlayerController.MoveState.Run, controller.State);
            run.Type("key W", "wait 0.5", "keyup W", "wait 0.5");
            // Running with the W key must cover more than 1.5 times the walking distance, counting
            // the half second after key up.
            Assert.True(player.transform.position.z - walked > 1.5f * walked);
            run.Type("click Run");
            Assert.Equal(PlayerController.MoveState.Walk, controller.State);
            Assert.Equal(6, player.transform.position.y, 2);
            run.NoErrors();
        }
    }

    [Fact]
    public void JumpLiftsThePlayerAndItLandsOnTheBlockBelow()
    {
        using (var run = new GameRun())
        {
            var player = EnterGame(run);
            run.Type("click Jump", "wait 0.3");
            Assert.True(player.transform.position.y > 7);
            run.Type("wait 1.5");
            Assert.Equal(6, player.transform.position.y, 2);
        }
    }

    [Fact]
    public void FlyTurnsGravityOffAndUpAndDownMoveThePlayer()
    {
        using (var run = new GameRun())
        {
            var player = EnterGame(run);
            // Fly lifts the player off the ground; with gravity off, a second without input may
            // change the height by at most 0.1 down or 1 up.
            run.Type("click Fly", "wait 1");
            Assert.True(player.transform.position.y > 6.1f);
            run.Type("press Up", "wait 1", "release Up");
            Assert.Equal(PlayerController.MoveState.Fly, player.GetComponent<PlayerController>().State);
            Assert.False(player.rigidbody.useGravity);
            var high = player.transform.position.y;
            Assert.True(high > 8);
            run.Type("wait 1");
            Assert.InRange(player.transform.position.y, high - 0.1f, high + 1);
            run.Type("press Down", "wait 1", "release Down");
            Assert.True(player.transform.position.y < high - 1);
            // Turning fly off restores gravity, and three seconds is enough to land back at 6.
            run.Type("click Fly", "wait 3");
            Assert.True(player.rigidbody.useGravity);
            Assert.InRange(player.transform.position.y, 6, 6.1f);
            run.NoErrors();
        }
    }

    [Fact]
    public void CameraSwitchesTheViewAndADragTurnsIt()
    {
        using (var run = new GameRun())
        {
            EnterGame(run);
            var camera = GameRun.The<PersonCamera>();
            run.Type("click Camera");
            Assert.False(camera.FirstPerson);
            // The pref defaults to 1 when missing, so 0 proves the third-person choice was
            // written.
            Assert.Equal(0, Pref.GetInt("FirstPerson", 1));
            var before = camera.x;
            // A horizontal drag on the input area must turn the camera's x by more than one unit.
            run.Type("drag Input 300 0", "wait 0.5");
            Assert.True(camera.x > before + 1);
        }
    }

    [Fact]
    public void WhereThePlayerStoodAndItsLevelComeBackNextRun()
    {
        var first = new GameRun();
        var player = EnterGame(first);
        // Exp 250 at level 1 passes the 200 needed for level 2 and leaves 50, as the second run
        // checks.
        player.transform.position = new Vector3(20.5f, 6, -9.5f);
        player.Name = "Alex";
        player.Exp = 250;
        first.Type("wait 0.2");
        // Leaving for the welcome scene before restarting is part of the scenario whose saved
        // state the second run reads.
        first.Load("welcome");
        using (var second = first.Restart())
        {
            player = EnterGame(second);
            Assert.Equal(20.5f, player.transform.position.x, 1);
            Assert.Equal(-9.5f, player.transform.position.z, 1);
            Assert.Equal("Alex", player.Name);
            Assert.Equal(2, player.Level);
            Assert.Equal(50, player.Exp);
        }
    }

    [Fact]
    public void APlayerInsideTheGroundIsPutBackOnTop()
    {
        using (var run = new GameRun())
        {
            var player = EnterGame(run);
            // The player is placed well below the surface; within half a second it is back at
            // about 6.
            player.transform.position = new Vector3(3.5f, 1.5f, 3.5f);
            run.Type("wait 0.5");
            Assert.Equal(6, player.transform.position.y, 0);
        }
    }

    [Fact]
    public void GroundIsFoundOnlyUnderTheFeetAndAtAWholeHeight()
    {
        using (var run = new GameRun())
        {
            var player = EnterGame(run);
            var world = GameRun.The<UnityWorld>();
            // Kinematic keeps physics from moving the player between checks, so each CheckGround
            // sees exactly the set position.
            player.GetComponent<PlayerController>().GetComponent<Rigidbody>().isKinematic = true;
            // The added block fills cell (-8,5,-8), so its top is at 6 and a player standing on it
            // is at 7.
            world.AddBlock(new Vector3i(-8, 5, -8), 4);
            player.transform.position = new Vector3(-7.2f, 7, -7.5f);
            Assert.True(player.CheckGround());
            // x -7.2 floors into the block's column -8, while -6.6 floors to -7 where nothing is
            // raised; below, a height of 7.3 is too far above the top and 7.05 is close enough.
            player.transform.position = new Vector3(-6.6f, 7, -7.5f);
            Assert.False(player.CheckGround());
            player.transform.position = new Vector3(-7.5f, 7.3f, -7.5f);
            Assert.False(player.CheckGround());
            player.transform.position = new Vector3(-7.5f, 7.05f, -7.5f);
            Assert.True(player.CheckGround());
        }
    }

    [Fact]
    public void AnActorsChunkIsTheOneBelowItForNegativeCells()
    {
        using (var run = new GameRun())
        {
            var player = EnterGame(run);
            var chunks = new List<Vector2i>();
            player.ChunkChanged += () => chunks.Add(player.CurrentChunk);
            // The first move enters chunk (-16,-32); the second stays in it and raises no event;
            // the third crosses into (-32,-48), so the list holds two entries.
            player.Position = new Vector3i(-3, 5, -17);
            player.Position = new Vector3i(-16, 5, -32);
            player.Position = new Vector3i(-17, 5, -33);
            Assert.Equal(new[] { new Vector2i(-16, -32), new Vector2i(-32, -48) }, chunks);
        }
    }
}
