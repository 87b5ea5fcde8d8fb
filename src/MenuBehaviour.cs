/*
 * Handles pausing through pauseMenu and Time.timeScale, and serves the quit, load and volume
 * buttons. During play, FixedUpdate reapplies timeScale from whether pauseMenu is shown, and
 * isMenu disables that on menu screens.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuBehaviour : MonoBehaviour
{
    public GameObject pauseMenu;
    public string levelToLoad = "main";
    public GameObject gameOver;
    public UnityEngine.UI.Slider slider;
    public UnityEngine.UI.Text winnerName;

    public bool isMenu;

    string pauseButton = "start";

    public UnityEngine.UI.Slider jokeHairSlider;
    public UnityEngine.UI.Text jokeHairText;
    float hairySliderValue;
    // Start is called before the first frame update
    void Start()
    {
        pauseMenu.SetActive(false);
    }

    void FixedUpdate()
    {
        if (!isMenu)
        {
            PauseCheck();
        }
    }
    public void ClickToQuit()
    {
        Application.Quit();
    }
    public void ClickToPause()
    {
        if (pauseMenu.activeSelf)
        {
            pauseMenu.SetActive(false);
            // Resuming must set timeScale here, because FixedUpdate does not run while timeScale
            // is 0. Pausing relies on the next FixedUpdate instead.
            PauseCheck();
        }
        else
        {
            pauseMenu.SetActive(true);
        }
    }
    void PauseCheck()
    {
        if (pauseMenu.activeSelf)
        {
            Time.timeScale = 0;

        }
        else
        {
            Time.timeScale = 1;

        }
    }
    public void ClickToLoad()
    {
        SceneManager.LoadScene(1);
    }
    public void VolumeSlider()
    {
        // AudioListener.volume is global, so this scales all game audio, from 0 for silent to 1
        // for full.
        AudioListener.volume = slider.value;
    }
}
