using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class CharacterTests
{
    // Frames at the pace of the server's clock, so that the client's ticks keep in step with it.
    private static void StepRealTime(double seconds)
    {
        // Paced by wall-clock time rather than frame count: with 20 ms sleeps, 0.5 s gives at most
        // about 25 frames, and fewer when a frame runs slow.
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            Game.Step();
            Thread.Sleep(20);
        }
    }

    // The server's pace event ("NE", rebuilt by InstanceFactory) sets the
    // owner's run speed (motor default 10) to the player's pace (4.5); the local player's MoveForwards button, sampled each 20 Hz network tick and
    // sent to the server ("C"), moves it there (the server's "O" updates keep the move); while the main menu is open the
    // input is held back. Leaving the game resets the first-person arms without errors, and on rejoining the server
    // spawns the player where its server copy stopped.
    [Fact]
    public void ForwardInputMovesThePlayerOnTheServer()
    {
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            GameManager game = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady, 60));
            Assert.True(server.WaitFor("Spawned Player at (1025.0, 0.0, 1025.0)"));
            // Waits for the pace event to arrive. Until then the motor runs at its default 10, so
            // the distance range checked below would not hold.
            Assert.True(Game.StepUntil(() => game.FocusedPlayer.GetComponent<CharacterMotorSimple>().RunSpeed == 4.5f, 5));

            Rewired.ReInput.SetButton("MoveForwards", true);
            StepRealTime(0.5);
            // The main menu is still open, so the held button is never sent and the player stays
            // at the spawn z of 1025.
            Assert.Equal(1025f, game.FocusedPlayer.transform.position.z);
            MainMenuEvents.Instance.Resume();
            StepRealTime(3);
            Rewired.ReInput.SetButton("MoveForwards", false);
            StepRealTime(1);
            float z = game.FocusedPlayer.transform.position.z;
            // Three seconds at 4.5 m/s gives 1025 + 13.5 = 1038.5. The range allows for lag at the
            // start and the stop.
            Assert.InRange(z, 1026.5f, 1040f);

            // Only log lines written after this point are checked, so exceptions from the join
            // itself do not count.
            int logged = Game.Log.Count;
            game.Disconnect();
            Game.Step(10);
            Assert.DoesNotContain(Game.Log.Skip(logged), l => l.Contains("Exception"));
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady, 60));
            // The rejoin spawn may sit up to 0.5 m from where the server copy stopped.
            Assert.InRange(game.FocusedPlayer.transform.position.z, z - 0.5f, z + 0.5f);
        }
    }

    // A dedicated server (Player process) and this process as its client (an admin), spawned, with the main menu closed.
    private static PlayerProcess Join(out GameManager game, out int port)
    {
        port = Game.NextPort();
        // The -exec commands are separated by ";". addadmin is given this process's own Steam id,
        // which makes this client the admin that later tests need for "teleport".
        PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port + ";addadmin " + Steamworks.SteamUser.GetSteamID().m_SteamID);
        Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
        game = Game.Start();
        Game.Run("connect 127.0.0.1:" + port);
        // A copy of the out parameter, because C# lambdas cannot capture out parameters.
        GameManager joined = game;
        Assert.True(Game.StepUntil(() => joined.GameState == EGameState.ClientReady, 60));
        MainMenuEvents.Instance.Resume();
        StepRealTime(1);
        return server;
    }

    // Held Crouch and Sprint reach the motor's state through the sampled input, Jump lifts the
    // player and its landing plays the SoftFall sound on the player's footstep source, and ChangePerspective turns the motor and
    // the camera to third person behind the player (the first-person arms hidden) and back.
    [Fact]
    public void ButtonsReachTheMotorAndCamera()
    {
        GameManager game;
        int port;
        using (Join(out game, out port))
        {
            GameObject player = game.FocusedPlayer;
            CharacterMotorSimple motor = player.GetComponent<CharacterMotorSimple>();
            Animator animator = FirstPersonManager.Instance.Animator;

            Rewired.ReInput.SetButton("Crouch", true);
            Assert.True(Game.StepUntil(() => motor.State.IsCrouching, 3));
            Rewired.ReInput.SetButton("Crouch", false);
            // Lets the release be sampled before the next press, so that press is seen as a
            // separate input.
            StepRealTime(0.3);
            Game.Press("Crouch");
            Assert.True(Game.StepUntil(() => !motor.State.IsCrouching, 3));

            Rewired.ReInput.SetButton("MoveForwards", true);
            Rewired.ReInput.SetButton("Sprint", true);
            Assert.True(Game.StepUntil(() => motor.State.IsSprinting, 3));
            Rewired.ReInput.SetButton("Sprint", false);
            Rewired.ReInput.SetButton("MoveForwards", false);
            // Gives the player time to come to rest before the ground height is read.
            StepRealTime(1);

            float ground = player.transform.position.y;
            AudioSource footsteps = player.GetComponent<PlayerAudioManager>().FootstepSource;
            IEntityFluidEffect health = player.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health);
            // The footstep source starts out silent, so the isPlaying check further down can only
            // come from the landing.
            Assert.False(footsteps.isPlaying);
            Rewired.ReInput.SetButton("Jump", true);
            Assert.True(Game.StepUntil(() => player.transform.position.y > ground + 0.3f, 3));
            Rewired.ReInput.SetButton("Jump", false);
            // Back within 5 cm of the starting height counts as landed.
            Assert.True(Game.StepUntil(() => Mathf.Abs(player.transform.position.y - ground) < 0.05f, 5));
            Assert.True(Game.StepUntil(() => footsteps.isPlaying, 3));
            // StepUntil returns false on timeout. Here that means health stayed at 100 for 2 s, so
            // a plain jump does no damage.
            Assert.False(Game.StepUntil(() => health.GetValue() < 100f, 2));

            Game.Press("ChangePerspective");
            Assert.True(Game.StepUntil(() => motor.State.Perspective == EPerspective.ThirdPerson, 3));
            Transform camera = CameraManager.Instance.WorldCamera.transform;
            Transform first = player.GetComponentInChildren<Assets.Scripts.Core.CamPosition1stPerson>().transform;
            // In third person the camera sits more than 2 m from the first-person anchor.
            Assert.True(Game.StepUntil(() => Vector3.Distance(camera.position, first.position) > 2f, 3));
            Assert.False(animator.gameObject.activeSelf);
            Game.Press("ChangePerspective");
            Assert.True(Game.StepUntil(() => motor.State.Perspective == EPerspective.FirstPerson, 3));
            // Exact equality: back in first person, the camera sits on the anchor itself.
            Assert.True(Game.StepUntil(() => camera.position == first.position, 3));
            Assert.True(animator.gameObject.activeSelf);
        }
    }

    // The save of a dedicated server holds a wood floor behind the spawn point (its top 12 cm above the ground) and ahead a stair of
    // eight floors, each 0.4 m above the last (within the controller's StepHeight) and 1 m further on. Past its spawn protection
    // the admin's client walks back onto the floor and forwards off it unharmed, then up the stair and off its top: the 3.2 m fall
    // takes some 40 of its health and leaves it alive.
    [Fact]
    public void WalkingOffAFloorDoesNoHarmButFallingOffAStairTopDoes()
    {
        string folder = ConstructionTests.NewSaveFolder();
        Game.Host();
        Game.Run("savepath " + folder);
        ConstructionTests.PlaceFloor(new Vector3(1025f, 0f, 1022f));
        for (int step = 1; step <= 8; step++)
        {
            // Step n is placed at z = 1027 + n and y = 0.4n − 0.125. Its top is about 0.12 higher,
            // so step 1 is at 0.275 and step 8's top is near 3.2 m.
            ConstructionTests.PlaceFloor(new Vector3(1025f, 0.4f * step - 0.125f, 1027f + step));
        }
        Game.Run("saveserver a11stair");
        // The dedicated server below loads this save, so the write must finish first.
        Assert.True(Game.StepUntil(() => Game.Logged("Writing to disk completed"), 20));
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "savepath " + folder + ";host " + port + " DiemensLand a11stair"))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            GameManager game = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady && game.FocusedPlayer != null, 60));
            MainMenuEvents.Instance.Resume();
            // Waits out the spawn protection, so that any damage seen afterwards comes from falls.
            StepRealTime(3);
            Transform player = game.FocusedPlayer.transform;
            IEntityFluidEffect health = player.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health);

            Rewired.ReInput.SetButton("MoveBackwards", true);
            Assert.True(Game.StepUntil(() => player.position.z < 1022f, 5));
            Rewired.ReInput.SetButton("MoveBackwards", false);
            // Between 0.1 and 0.15 m: the player stands on the floor's top, 12 cm up.
            Assert.InRange(player.position.y, 0.1f, 0.15f);
            Rewired.ReInput.SetButton("MoveForwards", true);
            Assert.True(Game.StepUntil(() => player.position.z > 1025.2f, 5));
            // Exactly on the ground: past the floor's end and short of the first step at z 1028.
            Assert.Equal(0f, player.position.y);
            Assert.True(Game.StepUntil(() => player.position.y > 3f, 10));
            // On top of the stair with full health, so the climb itself does no harm.
            Assert.Equal(100f, health.GetValue());
            Assert.True(Game.StepUntil(() => health.GetValue() < 100f, 10));
            Rewired.ReInput.SetButton("MoveForwards", false);
            StepRealTime(1);
            // About 40 health lost from 100 leaves about 60. The range is 40 to 80.
            Assert.InRange(health.GetValue(), 40f, 80f);
        }
    }

    // Holding EmoteMenu opens the emote browser, releasing closes it; the Salute hotkey sends RPCStartEmote, the server starts the
    // emote and sends it back to the owner (forced third person, perspective locked); the Salute hotkey ends it and the owner's
    // perspective comes back. An emote button clicked in the open browser starts that emote. The server's start and end also go to
    // the proxy on another client, whose state no command prints there; its exit reads what its start set, so a start that never
    // reached the proxy throws in that client's log (EmoteManagers.cs ExitEmote), which must stay free of exceptions, as the server's.
    [Fact]
    public void EmoteHotkeyStartsAndEndsTheEmote()
    {
        GameManager game;
        int port;
        using (PlayerProcess server = Join(out game, out port))
        {
            // Set only while the second process starts, so it joins under a different Steam id.
            // Setting the variable to null removes it, so later processes do not inherit it.
            System.Environment.SetEnvironmentVariable("STEAM_ID", "76561197960265731");
            PlayerProcess other = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + port);
            System.Environment.SetEnvironmentVariable("STEAM_ID", null);
            using (other)
            {
                // Two "Spawned Player" lines mean both clients have spawned. Output is read under
                // its lock, as in the checks at the end.
                Assert.True(Game.StepUntil(() => { lock (server.Output) return server.Output.Count(l => l.Contains("Spawned Player")) == 2; }, 60));
                GameObject player = game.FocusedPlayer;
                CharacterMotorSimple motor = player.GetComponent<CharacterMotorSimple>();
                Emotes.EmoteManagerOwner emotes = player.GetComponent<Emotes.EmoteManagerOwner>();
                Emotes.EmoteBrowserWindow browser = Emotes.EmoteBrowserWindow.Instance;
                StepRealTime(2);

                Rewired.ReInput.SetButton("EmoteMenu", true);
                Assert.True(Game.StepUntil(() => browser.IsOpen, 3));
                Rewired.ReInput.SetButton("EmoteMenu", false);
                Assert.True(Game.StepUntil(() => !browser.IsOpen, 3));
                Game.Press("Salute");
                Assert.True(Game.StepUntil(() => emotes.CurrentlyEmoting, 5));
                Assert.True(Game.StepUntil(() => motor.State.Perspective == EPerspective.ThirdPerson, 3));
                StepRealTime(1);

                Game.Press("Salute");
                // Both flags must be false, so the exit has finished as well.
                Assert.True(Game.StepUntil(() => !emotes.CurrentlyEmoting && !emotes.CurrentlyExiting, 5));
                Assert.True(Game.StepUntil(() => motor.State.Perspective == EPerspective.FirstPerson, 3));
                StepRealTime(1);

                Rewired.ReInput.SetButton("EmoteMenu", true);
                Assert.True(Game.StepUntil(() => browser.IsOpen, 3));
                browser.EmoteButtonPressed((int)Emotes.EEmoteType.HandsUp); // the HandsUp button's click
                // The click closes the browser at once, before EmoteMenu is released.
                Assert.False(browser.IsOpen);
                Rewired.ReInput.SetButton("EmoteMenu", false);
                Assert.True(Game.StepUntil(() => emotes.CurrentlyEmoting, 5));
                StepRealTime(1);
                // The other client's log is where a proxy exit without a start would throw.
                lock (other.Output) Assert.DoesNotContain(other.Output, l => l.Contains("Exception"));
                lock (server.Output) Assert.DoesNotContain(server.Output, l => l.Contains("Exception"));
            }
        }
    }

    // On this client, the proxy of another player that the admin's "teleport" moves sets its animator's Speed from
    // the interpolated movement; "lowlod 1" swaps the proxy to its low-detail model (the high one parked).
    [Fact]
    public void AProxysAnimatorFollowsItsMovementAndLowLod()
    {
        GameManager game;
        int port;
        using (PlayerProcess server = Join(out game, out port))
        {
            const string Other = "76561197960265731";
            System.Environment.SetEnvironmentVariable("STEAM_ID", Other);
            PlayerProcess other = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + port);
            System.Environment.SetEnvironmentVariable("STEAM_ID", null);
            using (other)
            {
                CharacterAnimationInputs proxy = null;
                // The one animation component that is not the owner's is the other player's proxy.
                // The assignment inside the lambda keeps it for the rest of the test.
                Assert.True(Game.StepUntil(() => (proxy = Object.FindObjectsOfType<CharacterAnimationInputs>().FirstOrDefault(a => !a.IsOwner)) != null, 60));
                Rewired.ReInput.SetButton("MoveForwards", true);
                StepRealTime(2);
                Rewired.ReInput.SetButton("MoveForwards", false);
                // This player's own movement does not move the proxy, so its Speed stays near
                // zero.
                Assert.True(proxy.HighAnimator.GetFloat("Speed") < 0.1f);

                // Moves the other player onto this one, so the proxy has to travel.
                Game.Run("teleport " + Other + " " + Steamworks.SteamUser.GetSteamID().m_SteamID);
                Assert.True(Game.StepUntil(() => proxy.HighAnimator.GetFloat("Speed") > 1f, 10));
                Assert.True(Game.StepUntil(() => Vector3.Distance(proxy.transform.position, game.FocusedPlayer.transform.position) < 1f, 10));

                Assert.True(proxy.HighLodBase.gameObject.activeInHierarchy && !proxy.LowLodBase.gameObject.activeInHierarchy);
                Game.Run("lowlod 1");
                Assert.True(Game.StepUntil(() => proxy.LowLodBase.gameObject.activeInHierarchy && !proxy.HighLodBase.gameObject.activeInHierarchy, 3));
            }
        }
    }
}
