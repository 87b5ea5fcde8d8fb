/*
 * Drives the game end to end: each test loads a scene by index, feeds Rewired input and steps the
 * engine in fixed 1/60 s frames, then checks characters, arena cubes, audio and UI. Load always
 * registers the scenes and resets the engine before loading, so tests start the same way. Run,
 * RunUntil and Press are the only ways time advances, apart from a few direct Engine.Frame calls.
 * The tests share global state (the loaded scene, listener volume, Time.timeScale, Console.Out),
 * and the assembly attribute keeps them from running in parallel.
 */
using System;
using System.IO;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game played through the example's scenes and the engine's frame loop, with input through Rewired.</summary>
public class GameTests
{
    /// <summary>
    /// Registration and the engine reset come before the load, and the 0.1 s run (6 frames) lets
    /// the new scene start before any assertion.
    /// </summary>
    static void Load(int scene)
    {
        Scenes.Register();
        Engine.Reset();
        SceneManager.LoadScene(scene);
        Run(0.1f);
    }

    static void Run(float seconds)
    {
        // Frame count is seconds × 60 rounded, so 0.3 s is 18 frames and 1/60 s is exactly one.
        for (int i = 0; i < Math.Round(seconds * 60); i++)
        {
            Engine.Frame(1 / 60f);
        }
    }

    static void RunUntil(Func<bool> done)
    {
        // The check comes before each frame, and the loop gives up silently after 600 frames (10
        // s), so the assertions that follow must catch a condition that never came true.
        for (int i = 0; i < 600 && !done(); i++)
        {
            Run(1 / 60f);
        }
    }

    static void Press(int id, string action)
    {
        // One frame runs after the press, so the game sees the action before the caller asserts.
        ReInput.players.GetPlayer(id).Press(action);
        Run(1 / 60f);
    }

    static void Stick(int id, float x, float z)
    {
        // Axis values stay set and no time passes here, so callers release the stick with
        // Stick(id, 0, 0).
        ReInput.players.GetPlayer(id).SetAxis("Move Horizontal", x);
        ReInput.players.GetPlayer(id).SetAxis("Move Vertical", z);
    }

    static MyCharacter Character(int id) => Scenes.Players[id];
    static Rigidbody Body(int id) => Character(id).GetComponent<Rigidbody>();
    static Vector3 Position(int id) => Character(id).transform.position;
    /// <summary>
    /// The cubes are the arena's child transforms, in child order.
    /// </summary>
    static Transform[] Cubes() => Scenes.Arena.transform.Cast<Transform>().ToArray();
    static bool Shown(string tag) => GameObject.FindGameObjectWithTag(tag) != null;
    static Color[] Colours() => Cubes().Select(c => c.GetComponent<Renderer>().material.color).ToArray();

    static float Heard(float hz)
    {
        float[] spectrum = new float[1024];
        AudioListener.GetSpectrumData(spectrum, 0, FFTWindow.BlackmanHarris);
        // The 1024 bins span 0 to 22050 Hz, about 21.5 Hz each, so 440 Hz maps to bin round(20.43)
        // = 20; any frequency from about 22039 Hz up rounds to 1024 and is out of range.
        return spectrum[(int)MathF.Round(hz / 22050 * 1024)];
    }

    [Fact]
    public void MainMenuSetsTheVolumeQuitsAndPlays()
    {
        Load(0);
        Scenes.Menu.slider.value = 0.3f;
        // The handler reads the slider rather than getting a value, so the value is set first.
        Scenes.Menu.VolumeSlider();
        Assert.Equal(0.3f, AudioListener.volume);
        Scenes.Menu.ClickToQuit();
        Assert.True(Application.quitRequested);
        // Loading from the menu is expected to bring up the join screen, whose first player
        // carries the "p1" tag.
        Scenes.Menu.ClickToLoad();
        Run(0.1f);
        Assert.True(Shown("p1"));
    }

    [Fact]
    public void JoinScreenShowsEachJoinedPlayerThenStarts()
    {
        Load(1);
        for (int p = 1; p <= 4; p++)
        {
            // Player 1 is shown on load; each later player must be hidden until an "Add Player"
            // press.
            if (p > 1)
            {
                Assert.False(Shown("p" + p));
                Press(0, "Add Player");
                Run(0.1f);
            }
            Assert.True(GameObject.FindGameObjectWithTag("p" + p).GetComponent<Animator>().GetBool("Attack"));
            // A join plays that player's note and JoinNotes[4] together, so both bins must be
            // above 0.01.
            Assert.True(Heard(Scenes.JoinNotes[p - 1]) > 0.01f && Heard(Scenes.JoinNotes[4]) > 0.01f);
        }
        Assert.Equal("Press start to start the game!", Scenes.Join.txt.text);
        // Waiting 2 s first clears the start delay that the next test checks.
        Run(2);
        Press(0, "Add Player");
        Run(0.1f);
        Assert.True(Shown("Canvas"));
    }

    [Fact]
    public void JoinPressBeyondFourOnlyPrintsAndStartWaitsTwoSeconds()
    {
        Load(1);
        for (int p = 2; p <= 4; p++)
        {
            Press(0, "Add Player");
        }
        // Console output is captured to read the refusal message, and the writer is restored
        // before asserting.
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        // A fifth press with four players only prints; 1.5 s later the start delay has not passed,
        // so no Canvas.
        Press(0, "Add Player");
        Run(1.5f);
        Console.SetOut(console);
        Assert.Equal("You have no more players to add, player count = 4" + Environment.NewLine, printed.ToString());
        Assert.False(Shown("Canvas"));
    }

    [Fact]
    public void ArenaLaysOutACentredGridOfGroundCubes()
    {
        Load(2);
        Transform[] cubes = Cubes();
        Assert.Equal(100, cubes.Length);
        Assert.All(cubes, c => Assert.Equal("Ground", c.tag));
        // A zero sum of x + z across all cubes means the grid is centred on the origin.
        Assert.Equal(0, cubes.Sum(c => c.position.x + c.position.z), 3);
        // Ten cubes per side at unit spacing put the first cube at −4.5 on both axes.
        Assert.Equal("Cube (-4.5, 0, -4.5)", cubes[0].gameObject.name);
        Assert.Equal(100, Colours().Distinct().Count());
    }

    [Fact]
    public void ArenaWithMicrophonePlaysItsClipInALoopInsteadOfTheMusic()
    {
        Scenes.Register();
        Engine.Reset();
        SceneManager.LoadScene(2);
        // useMicrophone is set after one frame and before the next ones, so the scene exists but
        // its audio setup has not yet run.
        Engine.Frame(1 / 60f);
        Scenes.Arena.useMicrophone = true;
        Run(0.1f);
        AudioSource source = Scenes.Arena.GetComponent<AudioSource>();
        Assert.True(source.loop && source.clip.name == Microphone.devices[0]);
        float[] heard = new float[1024];
        AudioListener.GetOutputData(heard, 0);
        // Every output sample must be zero while the microphone clip plays.
        Assert.All(heard, s => Assert.Equal(0, s));
    }

    [Fact]
    public void CubesDanceToTheMusic()
    {
        Load(2);
        Run(1);
        float[] heights = Cubes().Select(c => c.position.y).ToArray();
        // After a second of music the heights stay between 0.5 and 0.6 and differ across more than
        // ten cubes.
        Assert.True(heights.Min() > 0.5f && heights.Max() < 0.6f && heights.Distinct().Count() > 10);
        AudioListener.volume = 0;
        Run(2);
        // At zero volume, two seconds are enough for every cube to settle at 0.5.
        Assert.All(Cubes(), c => Assert.Equal(0.5f, c.position.y, 4));
        SceneManager.LoadScene(2);
        Engine.Frame(1 / 60f);
        // Set after one frame, resolution 9 gives 9 × 9 = 81 cubes.
        Scenes.Arena.resolution = 9;
        Scenes.Arena.arraySafeZone = 1;
        Run(1);
        Assert.Equal(81, Cubes().Length);
    }

    [Fact]
    public void CubesRecolourEveryColorTime()
    {
        Load(2);
        Color[] before = Colours();
        Run(1);
        // Colours hold for a second while uniformColor is off.
        Assert.Equal(before, Colours());
        Scenes.Arena.uniformColor = true;
        Run(1.1f);
        Assert.All(Colours().Zip(before), c => Assert.NotEqual(c.First, c.Second));
        // Once recoloured, every green channel falls between 0.21 and 0.51.
        Assert.All(Colours(), c => Assert.InRange(c.g, 0.21f, 0.51f));
    }

    [Fact]
    public void ArenaLosesARingEveryOtherShrink()
    {
        Load(2);
        // With Load's 0.1 s this is 9.9 s in; the first shrink, 8 × 8 = 64, lands before 10.3 s.
        Run(9.8f);
        Assert.Equal(100, Cubes().Length);
        Run(0.4f);
        Assert.Equal(64, Cubes().Length);
        Run(10);
        // The shrink near 20 s removes nothing; the one near 30 s leaves 6 × 6 = 36 cubes within
        // |x| ≤ 2.5.
        Assert.Equal(64, Cubes().Length);
        Run(10);
        Assert.Equal(36, Cubes().Length);
        Assert.All(Cubes(), c => Assert.True(MathF.Abs(c.position.x) <= 2.5f));
    }

    [Fact]
    public void ArenaStopsShrinkingAtMinSize()
    {
        Load(2);
        // With minSize 8 the grid stops at 8 × 8 and never reaches 36.
        Scenes.Arena.minSize = 8;
        Run(31);
        Assert.Equal(64, Cubes().Length);
    }

    [Fact]
    public void StickMovesTheCharacterWhichSlidesToAStop()
    {
        Load(2);
        // The first second lets the characters settle in the arena before input.
        Run(1);
        Stick(0, 1, 0);
        Run(0.3f);
        Assert.True(Body(0).velocity.x > 2 && Character(0).anim.GetBool("isWalking"));
        Stick(0, 0, 0);
        Run(3);
        // After release the character slides and stops, still right of x = −0.5.
        Assert.True(Position(0).x > -0.5f && MathF.Abs(Body(0).velocity.x) < 0.05f);
        Assert.False(Character(0).anim.GetBool("isWalking"));
    }

    [Fact]
    public void SpeedAboveMaxSpeedIsCutWhenInputEnds()
    {
        Load(2);
        Run(1);
        Stick(0, 0, 1);
        Run(1.2f);
        // 1.2 s of stick pushes speed above maxSpeed; 0.1 s after release it lies between half and
        // all of maxSpeed.
        Assert.True(Body(0).velocity.z > Character(0).maxSpeed);
        Stick(0, 0, 0);
        Run(0.1f);
        Assert.InRange(Body(0).velocity.z, Character(0).maxSpeed / 2, Character(0).maxSpeed);
    }

    [Fact]
    public void ModelFacesTheStickAndTrailsTheCharacter()
    {
        Load(2);
        Transform model = Object.FindObjectsOfType<LookScript>().First(l => l.playerId == 2).transform;
        Stick(2, 0, 1);
        Run(1 / 60f);
        Assert.Equal(0, model.eulerAngles.y, 3);
        Stick(2, -1, 0);
        Run(1 / 60f);
        Assert.Equal(-90, model.eulerAngles.y, 3);
        Stick(2, 0, 0);
        Run(0.5f);
        // With the stick released the model keeps its last facing and tracks the character, 0.554
        // below it.
        Assert.Equal(-90, model.eulerAngles.y, 3);
        Assert.Equal(Position(2).y - 0.554f, model.position.y, 4);
        Assert.Equal(Position(2).x, model.position.x, 4);
    }

    [Fact]
    public void GroundedCharacterJumpsAndLands()
    {
        Load(2);
        Run(1);
        float ground = Position(1).y;
        Assert.True(Character(1).grounded);
        Press(1, "Jump");
        float jump = Body(1).velocity.y;
        Assert.True(jump > 3 && Character(1).anim.GetBool("Jump"));
        Assert.Same(Character(1).jumpSounds[0], Character(1).GetComponent<AudioSource>().clip);
        Run(0.4f);
        Assert.True(Position(1).y > ground + 1);
        Run(1);
        // Landing is checked to one decimal place after 1.4 s of flight.
        Assert.Equal(ground, Position(1).y, 1);
        Assert.True(Character(1).grounded);
        Run(0.2f);
        ReInput.players.GetPlayer(1).Press("Jump");
        // A single 1/30 s frame must give the same launch speed as before, so jump speed does not
        // scale with frame length.
        Engine.Frame(1 / 30f);
        Assert.Equal(jump, Body(1).velocity.y, 1);
    }

    [Fact]
    public void NoJumpWhileAirborneOrWithinTheCooldown()
    {
        Load(2);
        Press(1, "Jump");
        // At 0.1 s in the character has not landed, so the press does nothing.
        Assert.True(Body(1).velocity.y <= 0);
        Run(1);
        Press(1, "Jump");
        Run(1.1f);
        Assert.True(Character(1).grounded);
        Press(1, "Jump");
        // Just after landing the cooldown blocks the jump; half a second later it is allowed.
        Assert.True(Body(1).velocity.y <= 0);
        Run(0.5f);
        Press(1, "Jump");
        Assert.True(Body(1).velocity.y > 3);
    }

    [Fact]
    public void AttackPushesTheTouchingPlayerWithStarBurstsThatLastASecond()
    {
        Load(2);
        Run(1);
        Press(2, "Attack");
        Assert.True(Character(2).anim.GetBool("Attack"));
        // The attack spawns exactly two particle objects, and player 3 must already be touching
        // player 2.
        Assert.Equal(2, Object.FindObjectsOfType<ParticleScript>().Length);
        Run(0.1f);
        Assert.True(Body(3).velocity.x > 3);
        Assert.False(Character(2).isAttacking);
        Run(1);
        Assert.Empty(Object.FindObjectsOfType<ParticleScript>());
    }

    [Fact]
    public void NoSecondAttackWithinTheCooldown()
    {
        Load(2);
        Run(1);
        Press(2, "Attack");
        Run(0.5f);
        Press(2, "Attack");
        // Half a second later a second press adds no particles.
        Assert.Equal(2, Object.FindObjectsOfType<ParticleScript>().Length);
        Run(1.3f);
        Press(2, "Attack");
        // After 1.8 s the first burst is gone and the new attack made two.
        Assert.Equal(2, Object.FindObjectsOfType<ParticleScript>().Length);
    }

    [Fact]
    public void BumpWithoutAttackPushesBothApart()
    {
        Load(2);
        Run(1);
        Stick(0, 1, 0);
        // Player 0 walks right until less than 0.85 separates the two, then both must fly apart.
        RunUntil(() => Position(1).x - Position(0).x < 0.85f);
        Stick(0, 0, 0);
        Run(0.1f);
        Assert.True(Body(0).velocity.x < -2 && Body(1).velocity.x > 2);
        Assert.Same(Character(0).bumpSounds[0], Character(0).GetComponent<AudioSource>().clip);
    }

    [Fact]
    public void FallIsCountedForItsPlayerWhoRespawns()
    {
        Load(2);
        Run(1);
        Stick(1, 1, 0);
        RunUntil(() => Position(1).y < -5);
        Stick(1, 0, 0);
        Run(1 / 60f);
        AudioSource source = Character(1).GetComponent<AudioSource>();
        float pitch = source.pitch;
        // RunUntil stops on the first frame with y above zero, so the respawn point is checked
        // exactly; the pitch must not change before it.
        RunUntil(() => Position(1).y > 0 || source.pitch != pitch);
        Assert.Equal(pitch, source.pitch);
        Assert.Equal(new Vector3(0, 6, 0), Position(1));
        Scenes.State.timeLeft = 0.1f;
        Run(0.2f);
        // The fall belongs to index 1, listed as P2.
        Assert.Equal("FALLS: \nP1: 0\nP2: 1\nP3: 0\nP4: 0", Scenes.State.results.text);
    }

    [Fact]
    public void RoundClockCountsDownAndEndsTheGame()
    {
        Load(2);
        Scenes.State.timeLeft = 2.5f;
        Run(1 / 60f);
        // 2.5 − 1/60 shows "3" and about 0.28 left shows "1", consistent with rounding up.
        Assert.Equal("3", Scenes.State.timer.text);
        Run(2.2f);
        Assert.Equal("1", Scenes.State.timer.text);
        Assert.False(Scenes.State.gameOverMenu.activeSelf);
        Run(0.4f);
        Assert.Equal("0", Scenes.State.timer.text);
        Assert.True(Scenes.State.gameOverMenu.activeSelf);
        Assert.StartsWith("FALLS: \nP1: 0", Scenes.State.results.text);
        Run(1);
        // A second after game over, time runs at 0.001 rather than stopping.
        Assert.Equal(0.001f, Time.timeScale);
    }

    [Fact]
    public void PauseHoldsUntilTheSecondPress()
    {
        Load(2);
        Press(0, "Pause");
        Run(1);
        Assert.True(GameObject.FindGameObjectWithTag("Canvas").GetComponent<MenuBehaviour>().pauseMenu.activeSelf);
        Assert.Equal(0, Time.timeScale);
        float timeLeft = Scenes.State.timeLeft;
        Run(1);
        // A full second of frames while paused leaves timeLeft unchanged.
        Assert.Equal(timeLeft, Scenes.State.timeLeft);
        Press(0, "Pause");
        Assert.Equal(1, Time.timeScale);
        Run(0.5f);
        Assert.True(Scenes.State.timeLeft < timeLeft);
    }
}
