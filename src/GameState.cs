/*
 * Runs the round countdown and the end-of-round fall tally. Update counts timeLeft down and shows
 * the remaining whole seconds, and FixedUpdate checks for expiry, slows time almost to a stop, and
 * shows the game-over menu with the counts. Callers push in the counts through the four setters,
 * which overwrite rather than add.
 */
using UnityEngine;

public class GameState : MonoBehaviour
{
    public static bool game = true;
    public UnityEngine.UI.Text timer;
    public UnityEngine.UI.Text CurrentGameState;
    private int p1DeathCount;
    private int p2DeathCount;
    private int p3DeathCount;
    private int p4DeathCount;
    public UnityEngine.UI.Text results;
    /// <summary>
    /// Round length in seconds. It keeps falling below zero after expiry, while the text stays at
    /// "0".
    /// </summary>
    public float timeLeft = 5.0f;
    public GameObject gameOverMenu;
    // Start is called before the first frame update
    void Start()
    {
        p1DeathCount = 0;
        p2DeathCount = 0;
        p3DeathCount = 0;
        p4DeathCount = 0;
        gameOverMenu.SetActive(false);
        // timeScale is global and survives scene loads, so a round that ended at 0.001 would
        // otherwise carry over.
        Time.timeScale = 1;
    }

    // Update is called once per frame
    void Update()
    {
        TimeCounter();
    }

    public void playerOneCount(int count)
    {
        p1DeathCount = count;
    }
    public void playerTwoCount(int count)
    {
        p2DeathCount = count;
    }
    public void playerThreeCount(int count)
    {
        p3DeathCount = count;
    }
    public void playerFourCount(int count)
    {
        p4DeathCount = count;
    }
    private void FixedUpdate()
    {
        WinCheck();
    }
    private void WinCheck()
    {
        if (timeLeft <= 0)
        {
            Time.timeScale = 0.001f;
            gameOverMenu.SetActive(true);
            EndDisplay();
        }
        else
        {
            gameOverMenu.SetActive(false);
        }
    }
    private float TimeCounter()
    {
        timeLeft -= Time.deltaTime;
        if (timeLeft <= 0)
        {
            timer.text = "0";
            return timeLeft;
        }
        else
        {
            // Truncates and adds one, so 4.3 seconds left shows "5" and 0.2 shows "1", and "0"
            // appears only once time has run out.
            timer.text = ((int)timeLeft + 1).ToString();
            return timeLeft;
        }
    }
    void EndDisplay()
    {
        results.text = "FALLS: \nP1: " + p1DeathCount + "\nP2: " + p2DeathCount + "\nP3: " + p3DeathCount + "\nP4: " + p4DeathCount;
    }
}
