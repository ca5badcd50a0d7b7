/*
 * Keeps game-wide state in static fields shared across scenes and components, such as the mode,
 * timer, coins, the allowEntityMovement pause flag and the P-switch state. InitializeLevel resets
 * per-level values, and each frame the timer counts down, the farthest camera x is tracked and the
 * infinity mode scales the timer rate by that distance.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static string gamestyle = "SMB";
    public static string gamemode = "level";

    public static int coins = 0;
    public static float timer = 300f;
    public static string cameraScrollType = "base";
    public static int[] startingPowerup = new int[2] { 0, 0 };

    public static int playerCount = 1;
    public static int maxPlayerCount = 2;

    public static bool twoState = true;

    public static bool pSwitchActive = false;
    /// <summary>
    /// An instance field, while pSwitchActive is static, so only this object ends the effect.
    /// </summary>
    private float pSwitchTimer = 0f;

    public static int distance = 0;

    public static float timerMax = 999f;
    public static float timerRate = 1f;
    public static int tempInfinityHighScore = 0;
    public static bool allowEntityMovement = true;

    public void InitializeLevel()
    {
        distance = 0;
        twoState = true;
        pSwitchActive = false;
        pSwitchTimer = 0f;
        if (gamemode == "infinity")
        {
            // The infinity mode starts from a 30 s timer capped at 150, with no coins or powerups.
            for (int i = 0; i < startingPowerup.Length; i++) { startingPowerup[i] = 0; }
            coins = 0;
            InfiniteModeGeneration.distanceGenerated = 0;
            InfiniteModeGeneration.powerupSpawn = new Vector3(0f, 100f, 30f);
            InfiniteModeGeneration.moonSpawn = new Vector3(175f, 200f, 10f);
            cameraScrollType = "retro";
            timer = 30f;
            timerMax = 150f;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        allowEntityMovement = true;
        tempInfinityHighScore = PlayerPrefs.GetInt("GM/tempInfinityHighScore", 0);
        InitializeLevel();
    }

    // Update is called once per frame
    void Update()
    {
        if (allowEntityMovement)
        {
            // Time, the P-switch and distance only advance while the game is unpaused.
            timer -= timerRate * Time.deltaTime;
            if (pSwitchTimer > 0f) { pSwitchTimer -= Time.deltaTime; } else { pSwitchActive = false; }
            // Farthest floored camera x reached; it never decreases.
            if (Mathf.Floor(GameObject.FindWithTag("MainCamera").transform.position.x) > distance) { distance = (int)Mathf.Floor(GameObject.FindWithTag("MainCamera").transform.position.x); }
        }
        if (gamemode == "infinity")
        {
            // The rate is 1 before 493. Distance 1000 gives 510^0.025 - 0.01 ≈ 1.16. Near 3178
            // both formulas give about 1.86, so the switch to the log curve has no visible jump.
            if (distance < 493)//before area without enemies
            {
                timerRate = 1f;
            }
            else if (distance < 3177.5) { timerRate = Mathf.Pow(distance - 490, (distance / 40000f)) - 0.01f; } //distance seems to slow down significantly.
            else { timerRate = Mathf.Log(distance - 1500) / 2f - 1.85f; } //drastically slow the decent, seems to flatten out here.
        }
        // The cap also catches time added by DropTimers.
        if (timer > timerMax) { timer = timerMax; }
    }

    /// <summary>
    /// Starts a 10 s P-switch; the overload takes a custom duration.
    /// </summary>
    public void PSwitch()
    {
        pSwitchActive = true;
        pSwitchTimer = 10f;
    }
    public void PSwitch(float time)
    {
        pSwitchActive = true;
        pSwitchTimer = time;
    }

    public void QuitGame()
    {
        Application.Quit();
        Debug.LogWarning("Game Application Closed");
    }
}
