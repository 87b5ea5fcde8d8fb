/*
 * Builds by hand the objects that the three scenes of the game hold, and registers each builder
 * with the engine under its build index, 0 to 2. Each builder creates objects and components,
 * fills in the fields that the game's scripts read, and stores the objects that Program inspects
 * in the static fields. Child parents a new object and places it at an offset from its parent.
 * Tone and Beat build short mono clips at 44100 Hz through Clip, so each audio source has
 * something to mix.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the three scenes by build index, as the editor's scenes hold them: the main menu, the join screen
/// and the arena. The sounds are placeholder tones made from samples.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Five frequencies in Hz, turned into tones for c1 to c5 on the join screen.
    /// </summary>
    public static readonly float[] JoinNotes = { 440, 880, 1320, 1760, 2640 };
    /// <summary>
    /// These fields are set only by the builders and are not cleared by a later scene load, so
    /// until the next builder runs they still point at objects of the scene that was replaced.
    /// </summary>
    public static MenuBehaviour Menu;
    public static CharacterManagement Join;
    public static GameState State;
    public static MusicTransformation Arena;
    public static MyCharacter[] Players;

    /// <summary>
    /// Must run before the first LoadScene; registering the same index again replaces its builder.
    /// </summary>
    public static void Register()
    {
        Engine.Register(0, MainMenu);
        Engine.Register(1, JoinScreen);
        Engine.Register(2, ArenaScene);
    }

    static void MainMenu()
    {
        Menu = new GameObject("Main Menu").AddComponent<MenuBehaviour>();
        Menu.isMenu = true;
        Menu.pauseMenu = Child("Pause Menu", Menu.gameObject, new Vector3());
        Menu.slider = Child("Volume", Menu.gameObject, new Vector3()).AddComponent<Slider>();
    }

    static void JoinScreen()
    {
        Join = new GameObject("Character Management").AddComponent<CharacterManagement>();
        Join.gameObject.AddComponent<AudioSource>();
        Join.c1 = Tone(JoinNotes[0]);
        Join.c2 = Tone(JoinNotes[1]);
        Join.c3 = Tone(JoinNotes[2]);
        Join.c4 = Tone(JoinNotes[3]);
        Join.c5 = Tone(JoinNotes[4]);
        Join.txt = new GameObject("Join Text").AddComponent<Text>();
        Join.txt.text = "Press Add Player to join";
        for (int i = 1; i <= 4; i++)
        {
            // Four characters tagged p1 to p4; Program's join loop checks which of these tags it
            // can still find on an active object.
            new GameObject("Character " + i) { tag = "p" + i }.AddComponent<Animator>();
        }
    }

    static void ArenaScene()
    {
        // Program finds this canvas by the tag Canvas to call ClickToQuit on its MenuBehaviour.
        GameObject canvas = new GameObject("Canvas") { tag = "Canvas" };
        canvas.AddComponent<MenuBehaviour>().pauseMenu = Child("Pause Menu", canvas, new Vector3());
        State = canvas.AddComponent<GameState>();
        State.timer = Child("Timer", canvas, new Vector3()).AddComponent<Text>();
        State.gameOverMenu = Child("Game Over Menu", canvas, new Vector3());
        State.results = Child("Results", State.gameOverMenu, new Vector3()).AddComponent<Text>();
        State.timeLeft = 35;

        Arena = new GameObject("Arena").AddComponent<MusicTransformation>();
        Arena.resolution = 10;
        // The prefab is made inactive, so the engine gives its renderer and collider no physics
        // and no messages, while clones made from it by Instantiate start active.
        Arena.prefab = new GameObject("Cube");
        Arena.prefab.AddComponent<Renderer>();
        Arena.prefab.AddComponent<Collider>();
        Arena.prefab.SetActive(false);
        Arena.shrinkTime = 10;
        Arena.minSize = 6;
        Arena.spectrumAmplitude = 20;
        Arena.volumeAmplitude = 0.02f;
        Arena.sampleResolution = 10;
        Arena.beatTime = 3;
        Arena.lerpTime = 0.5f;
        Arena.colorTime = 2;
        Arena.colorRange = new Vector2(0, 0.3f);
        AudioSource music = Arena.gameObject.AddComponent<AudioSource>();
        music.clip = Beat();
        music.loop = true;
        // Loops the one-second beat from the audio time when the arena is built.
        music.Play();

        GameObject stars = new GameObject("Star Burst");
        stars.AddComponent<ParticleScript>();
        stars.SetActive(false);
        // P3 and P4 stand 0.8 apart on x. Their 1.2 reach triggers overlap by (1.2 + 1.2) / 2 −
        // 0.8 = 0.4, while their 0.8 bodies overlap by (0.8 + 0.8) / 2 − 0.8 = 0, which the engine
        // counts as apart, so they touch without being pushed.
        Vector3[] spawns = { new Vector3(-2.5f, 1.5f, -2.5f), new Vector3(2.5f, 1.5f, -2.5f), new Vector3(-0.4f, 1.5f, 2.5f), new Vector3(0.4f, 1.5f, 2.5f) };
        Players = new MyCharacter[4];
        for (int id = 0; id < 4; id++)
        {
            GameObject p = new GameObject("Player " + (id + 1)) { tag = "Player" };
            p.transform.position = spawns[id];
            p.AddComponent<Rigidbody>();
            p.AddComponent<AudioSource>();
            p.AddComponent<Collider>().size = new Vector3(0.8f, 1, 0.8f);
            // A second box that only triggers; GetComponent<Collider> still returns the solid box,
            // because it was added first.
            Collider reach = p.AddComponent<Collider>();
            reach.isTrigger = true;
            reach.size = new Vector3(1.2f, 1.2f, 1.2f);
            // The array index equals playerId, so Players[0] is P1.
            MyCharacter c = Players[id] = p.AddComponent<MyCharacter>();
            c.anim = p.AddComponent<Animator>();
            c.playerId = id;
            c.moveSpeed = 400;
            c.jumpSpeed = 12500;
            c.maxSpeed = 8;
            c.dividingSpeed = 1.1f;
            c.bumpForce = 2;
            c.pushExplosionForce = 2.5f;
            c.starParticles = stars;
            c.animationPos = Child("Animation Pos", p, new Vector3(0, 0.5f, 0)).transform;
            c.bumpSounds = new[] { Tone(196) };
            c.jumpSounds = new[] { Tone(294) };
            c.deathSound = Tone(110);
            // The sole box spans from −0.552 to −0.152 around the player's centre, 0.052 below the
            // body's box, which ends at −0.5.
            GameObject feet = Child("Ground Detection", p, new Vector3(0, -0.352f, 0));
            feet.AddComponent<GroundDetection>().myChar = c;
            Collider sole = feet.AddComponent<Collider>();
            sole.isTrigger = true;
            sole.size = new Vector3(0.5f, 0.4f, 0.5f);
            // P1's LookScript is created first, so it is the first one that Program gets from
            // FindObjectsOfType.
            Child("Model", p, new Vector3(0, -0.554f, 0)).AddComponent<LookScript>().playerId = id;
        }
    }

    static GameObject Child(string name, GameObject parent, Vector3 offset)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        // Set after parenting, so the child sits at its parent's world position plus the offset.
        child.transform.position = parent.transform.position + offset;
        return child;
    }

    /// <summary>A short placeholder tone.</summary>
    static AudioClip Tone(float hz)
    {
        // 13230 samples at 44100 Hz last 0.3 s.
        float[] samples = new float[13230];
        for (int i = 0; i < samples.Length; i++)
        {
            // A sine wave at half amplitude.
            samples[i] = 0.5f * MathF.Sin(2 * MathF.PI * hz * i / 44100);
        }
        return Clip("Tone " + hz, samples);
    }

    /// <summary>A placeholder beat: a burst of noise that dies away, four times a second.</summary>
    static AudioClip Beat()
    {
        // A fixed seed gives the same noise on every run.
        System.Random noise = new System.Random(1);
        // 44100 samples make one second, looped by the music source.
        float[] samples = new float[44100];
        for (int i = 0; i < samples.Length; i++)
        {
            // i % 11025 restarts the decay every quarter second, and exp(−30 t) falls to about
            // e^−7.5 by t = 0.25 s.
            samples[i] = 0.5f * MathF.Exp(-30f * (i % 11025) / 44100) * (float)(noise.NextDouble() * 2 - 1);
        }
        return Clip("Beat", samples);
    }

    static AudioClip Clip(string name, float[] samples)
    {
        // One channel at 44100 Hz, created empty and then filled from sample 0.
        AudioClip clip = AudioClip.Create(name, samples.Length, 1, 44100, false);
        clip.SetData(samples, 0);
        return clip;
    }
}
