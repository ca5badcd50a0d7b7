/*
 * Keeps music and SFX volume, auto-sprint and character choice in static fields that other scripts
 * can read. Start loads the volumes and auto-sprint from PlayerPrefs and pushes them into the
 * sliders. Update then writes slider values back to the statics and to PlayerPrefs every frame.
 * Sliders left unassigned are skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Settings : MonoBehaviour
{
    public Slider musicSlider;
    public Slider sfxSlider;
    public Text autoSprintEnabledText;
    
    public static float musicVolume = 1f;
    public static float sfxVolume = 1f;

    public static bool enableAutoSprint = false;

    /// <summary>
    /// Changed only by SetCharacter and not saved to PlayerPrefs here.
    /// </summary>
    public static string characterSelection = "Mario";

    // Start is called before the first frame update
    void Start()
    {
        musicVolume = PlayerPrefs.GetFloat("settings/musicVolume", 1f);
        sfxVolume = PlayerPrefs.GetFloat("settings/sfxVolume", 1f);
        // Auto-sprint is stored as a float: 1 means on and any other value means off.
        enableAutoSprint = (PlayerPrefs.GetFloat("settings/autosprint", 0f) == 1f);

        // Sliders get the loaded values before Update starts reading them back. This keeps saved
        // volumes from being replaced by the sliders' initial values.
        if (musicSlider != null)
        {
            musicSlider.value = musicVolume;
        }

        if (sfxSlider != null)
        {
            sfxSlider.value = sfxVolume;
        }

    }

    // Update is called once per frame
    void Update()
    {
        // Saves on every frame, even when the value has not changed.
        if(musicSlider != null)
        {
            musicVolume = musicSlider.value;
            PlayerPrefs.SetFloat("settings/musicVolume", musicVolume);
        }

        if(sfxSlider != null)
        {
            sfxVolume = sfxSlider.value;
            PlayerPrefs.SetFloat("settings/sfxVolume", sfxVolume);
        }
    }

    public void ToggleAutoSprint()
    {
        enableAutoSprint = !enableAutoSprint;
        // autoSprintEnabledText is not null-checked, so only call this where the label is
        // assigned.
        autoSprintEnabledText.text = enableAutoSprint ? "ON" : "OFF";
        PlayerPrefs.SetFloat("settings/autosprint", enableAutoSprint ? 1f : 0f);
    }

    public void SetCharacter(string c)
    {
        characterSelection = c;
    }

    public void ResetGameData()
    {
        // Only the stored infinity high score is reset. Volume and auto-sprint keys stay as they
        // are.
        PlayerPrefs.SetInt("GM/tempInfinityHighScore", 0);
    }
}
