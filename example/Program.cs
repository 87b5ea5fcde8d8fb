/*
 * Runs one scripted session against the stubbed engine by turns: it sets inputs or UI values,
 * advances whole 60 Hz frames with Run, then prints what the scene objects show. Scenes.Register
 * must come first, because LoadScene only marks an index and the builder runs at the end of the
 * next frame. The arena and the four characters can only be read after such a frame. Player inputs
 * go through the Rewired stub: a press counts for one frame and an axis holds its value until it
 * is set again. The cubes field is shared between Main and Run so that Run can report each change
 * in the arena's child count.
 */
using System;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays one scripted match from the main menu, pressing buttons and setting sticks through Rewired, and prints
/// what the scripts did.
/// </summary>
public static class Program
{
    /// <summary>
    /// Last child count seen on the arena; it stays 0 until Main reads it, which keeps Run silent
    /// about the arena until then.
    /// </summary>
    static int cubes;

    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        // Six frames; the first one's end builds scene 0, so Scenes.Menu is only set after this
        // call.
        Run(0.1f);
        Scenes.Menu.slider.value = 0.6f;
        Scenes.Menu.VolumeSlider();
        Console.WriteLine("Main menu: volume set to " + AudioListener.volume + "; Play");
        Scenes.Menu.ClickToLoad();
        Run(0.1f);

        Player pad = ReInput.players.GetPlayer(0);
        // Four presses of the same button, one every 0.5 s; the loop variable only counts them,
        // and each pass prints which of the tags p1 to p4 are found on an active object.
        for (int join = 2; join <= 5; join++)
        {
            pad.Press("Add Player");
            Run(0.5f);
            Console.WriteLine("Add Player: characters shown " + string.Join(" ", new[] { "p1", "p2", "p3", "p4" }.Where(tag => GameObject.FindGameObjectWithTag(tag) != null)) + "; text \"" + Scenes.Join.txt.text + "\"");
        }
        Run(2);
        pad.Press("Add Player");
        Run(0.1f);
        Console.WriteLine("Start pressed: the arena is loaded");
        // Taken after the arena has loaded, so Run reports only later changes to the count.
        cubes = Scenes.Arena.transform.childCount;
        Console.WriteLine("Arena: " + cubes + " cubes");
        Run(1);

        MyCharacter[] p = Scenes.Players;
        Console.WriteLine("P1 at " + p[0].transform.position + " moves right for 0.3 s");
        // The axis keeps the value 1 until Move(0, 0, 0) sets it back, so the stick is held for
        // 0.3 s, which is 18 frames.
        Move(0, 1, 0);
        Run(0.3f);
        Move(0, 0, 0);
        Run(2);
        Console.WriteLine("P1 slid to a stop at " + p[0].transform.position + ", facing " + UnityEngine.Object.FindObjectsOfType<LookScript>()[0].transform.eulerAngles.y + " degrees");

        Console.WriteLine("P2 jumps from height " + p[1].transform.position.y.ToString("F2"));
        ReInput.players.GetPlayer(1).Press("Jump");
        // Six samples 0.2 s apart cover 1.2 s of the jump.
        for (int i = 0; i < 6; i++)
        {
            Run(0.2f);
            Console.WriteLine("  P2 height " + p[1].transform.position.y.ToString("F2"));
        }

        ReInput.players.GetPlayer(2).Press("Attack");
        Run(0.1f);
        Console.WriteLine("P3 attacks the touching P4: P4 pushed to velocity " + p[3].GetComponent<Rigidbody>().velocity);
        Run(1);

        Console.WriteLine("P1 walks right into P2 without attacking");
        Move(0, 1, 0);
        Run(0.6f);
        Move(0, 0, 0);
        Run(0.4f);
        Console.WriteLine("  bump: P1 velocity " + p[0].GetComponent<Rigidbody>().velocity + ", P2 velocity " + p[1].GetComponent<Rigidbody>().velocity);

        Console.WriteLine("P2 walks off the edge at " + p[1].transform.position);
        Move(1, 1, 0);
        Run(1.5f);
        Move(1, 0, 0);
        // Steps one frame at a time until P2 is at or below height 0, then until it is back at 0
        // or above, which the message reads as the respawn.
        while (p[1].transform.position.y > 0)
        {
            Run(1 / 60f);
        }
        while (p[1].transform.position.y < 0)
        {
            Run(1 / 60f);
        }
        Console.WriteLine("  P2 fell below -100: the fall is counted and it respawns at " + p[1].transform.position);

        ReInput.players.GetPlayer(0).Press("Pause");
        Run(0.5f);
        Console.WriteLine("P1 pauses: time scale " + Time.timeScale + ", timer " + Scenes.State.timer.text);
        // The second press is read on the next frame, so one frame is enough to resume.
        ReInput.players.GetPlayer(0).Press("Pause");
        Run(1 / 60f);
        Console.WriteLine("P1 resumes: time scale " + Time.timeScale);

        // Both conditions must fail to stop: the timer has run out and the time scale is no longer
        // 1.
        while (Scenes.State.timeLeft > 0 || Time.timeScale == 1)
        {
            Run(1 / 60f);
        }
        Console.WriteLine("Game over, time scale " + Time.timeScale + ":\n" + Scenes.State.results.text);
        GameObject.FindGameObjectWithTag("Canvas").GetComponent<MenuBehaviour>().ClickToQuit();
        Console.WriteLine("Quit: the application is asked to quit: " + Application.quitRequested);
    }

    static void Move(int id, float x, float z)
    {
        ReInput.players.GetPlayer(id).SetAxis("Move Horizontal", x);
        ReInput.players.GetPlayer(id).SetAxis("Move Vertical", z);
    }

    static void Run(float seconds)
    {
        // Frame count is seconds times 60, rounded: 0.3 s gives 18 frames, 1/60 gives 1 and 1.5
        // gives 90.
        for (int i = 0; i < Math.Round(seconds * 60); i++)
        {
            // Null until the arena has loaded, because Scenes.State is only set by the arena
            // builder.
            string timer = Scenes.State?.timer.text;
            Engine.Frame(1 / 60f);
            // Prints the timer only when its text changed during this frame and less than 5
            // seconds are left.
            if (Scenes.State != null && Scenes.State.timer.text != timer && Scenes.State.timeLeft < 5)
            {
                Console.WriteLine("Timer: " + Scenes.State.timer.text);
            }
            // The cubes > 0 check keeps this quiet until Main has stored the first count.
            if (Scenes.Arena != null && Scenes.Arena.transform.childCount != cubes && cubes > 0)
            {
                cubes = Scenes.Arena.transform.childCount;
                Console.WriteLine("The arena shrinks: " + cubes + " cubes");
            }
        }
    }
}
