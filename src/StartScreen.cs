/*
 * Runs a title screen that swaps between itself and the settings, controls and credits panels, and
 * starts the game through SceneFader. Each Open method hides this object and shows one panel, and
 * BackToStart restores the first layout. Keyboard or controller input starts the game only while
 * startText is assigned and the start button, if there is one, is active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StartScreen : MonoBehaviour
{
    public string nextScene;
    public Button startButton;
    public Text startText;

    public GameObject settingsMenu;
    public GameObject controlsScreen;
    public GameObject creditsMenu;

    private void Start()
    {
        // Same state as BackToStart, so the scene opens with only the main screen showing.
        gameObject.SetActive(true);
        settingsMenu.SetActive(false);
        controlsScreen.SetActive(false);
        creditsMenu.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if(startText != null)
        {
            // The prompt follows CheckInputMethod's current method and is rewritten every frame.
            if (CheckInputMethod.currentInputMethod == "Controller")
            {
                startText.text = "PRESS L + R TO START";
            } else
            {
                startText.text = "PRESS SPACE TO START";
            }
            

            // && binds tighter than ||, so this fires on the Start Game button or on joystick
            // buttons 4 and 5 held together.
            if (Input.GetButtonDown("Start Game") || Input.GetKey("joystick button 4") && Input.GetKey("joystick button 5"))
            {
                // A hidden or disabled start button stops the shortcut. With no button assigned,
                // input always works.
                if (startButton == null || startButton.isActiveAndEnabled)
                {
                    StartGame();
                }
            }
        }
    }

    public void StartGame()
    {
        // Needs a SceneFader in the scene, which fades out and then loads nextScene.
        FindObjectOfType<SceneFader>().FadeTo(nextScene);
    }

    public void OpenSettings()
    {
        // Deactivating this object also stops its Update, so the start input does nothing while a
        // panel is open.
        gameObject.SetActive(false);
        settingsMenu.SetActive(true);
    }

    public void OpenControls()
    {
        gameObject.SetActive(false);
        controlsScreen.SetActive(true);
    }

    public void OpenCredits()
    {
        gameObject.SetActive(false);
        creditsMenu.SetActive(true);
    }

    public void BackToStart()
    {
        gameObject.SetActive(true);
        settingsMenu.SetActive(false);
        controlsScreen.SetActive(false);
        creditsMenu.SetActive(false);
    }
}
