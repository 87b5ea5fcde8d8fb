/*
 * Runs a join screen for up to four characters found by the tags p1 to p4. Characters two to four
 * are hidden at start, and each press of the "Add Player" action reveals the next one, triggers
 * its Attack animation and plays its own clip together with c5. playerId serves as the index of
 * the last revealed character, and playerCount counts the visible ones. Once all four are visible,
 * a two-second timer runs down, and an "Add Player" press after it expires loads scene 2.
 */
using UnityEngine;
using Rewired;

public class CharacterManagement : MonoBehaviour
{
    private GameObject playerOne;
    private GameObject playerTwo;
    private GameObject playerThree;
    private GameObject playerFour;
    private Animator anim1;
    private Animator anim2;
    private Animator anim3;
    private Animator anim4;

    private AudioSource source;
    public AudioClip c1;
    public AudioClip c2;
    public AudioClip c3;
    public AudioClip c4;
    public AudioClip c5;
    public UnityEngine.UI.Text txt;

    /// <summary>
    /// Looked up once in Start from the inspector value of playerId, so later increments of
    /// playerId do not change which Rewired player is read.
    /// </summary>
    private Player player;
    public int playerId;
    private int playerCount = 1;
    private float timer = 2f;
    // Start is called before the first frame update
    void Start()
    {
        source = GetComponent<AudioSource>();

        playerOne = GameObject.FindGameObjectWithTag("p1");
        playerTwo = GameObject.FindGameObjectWithTag("p2");
        playerThree = GameObject.FindGameObjectWithTag("p3");
        playerFour = GameObject.FindGameObjectWithTag("p4");
        // All four tag lookups run before any object is deactivated, because FindGameObjectWithTag
        // only returns active objects.
        anim1 = playerOne.GetComponent<Animator>();
        anim2 = playerTwo.GetComponent<Animator>();
        anim3 = playerThree.GetComponent<Animator>();
        anim4 = playerFour.GetComponent<Animator>();

        player = ReInput.players.GetPlayer(playerId);
        playerTwo.SetActive(false);
        playerThree.SetActive(false);
        playerFour.SetActive(false);

        anim1.SetTrigger("Attack");
        source.PlayOneShot(c1, 0.5f);
        source.PlayOneShot(c5, 0.5f);
    }
    // Update is called once per frame
    void Update()
    {
        if (player.GetButtonDown("Add Player"))
        {
            // Each branch reveals the character after playerId and then advances it. A value of 0
            // shows the second, 1 the third and 2 the fourth, and any later press only logs the
            // count.
            if (playerId == 0)
            {
                playerTwo.SetActive(true);
                playerId++;
                playerCount++;
                anim2.SetTrigger("Attack");
                source.PlayOneShot(c2, 0.5f);
                source.PlayOneShot(c5, 0.5f);
            }
            else if (playerId == 1)
            {
                playerThree.SetActive(true);
                playerId++;
                playerCount++;
                anim3.SetTrigger("Attack");
                source.PlayOneShot(c3, 0.5f);
                source.PlayOneShot(c5, 0.5f);
            }
            else if (playerId == 2)
            {
                playerFour.SetActive(true);
                playerId++;
                playerCount++;
                anim4.SetTrigger("Attack");
                source.PlayOneShot(c4, 0.5f);
                source.PlayOneShot(c5, 0.5f);
            }
            else
            {
                print("You have no more players to add, player count = " + playerCount);
            }
        }

        // The press that reveals the fourth character cannot also start the game, because timer
        // still holds about two seconds at that point.
        if (playerCount == 4)
        {
            timer -= 1f * Time.deltaTime;
            txt.text = "Press start to start the game!";
            if (timer <= 0)
            {
                if (player.GetButtonDown("Add Player"))
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene(2);
                }
            }
        }
    }
}
