/*
 * Refreshes HUD elements every frame from GameManager's static coins, timer and distance, skipping
 * any element that is not assigned. It also dims or brightens the roulette images based on the
 * coin count and a Roulette component on the same object. The roulette prompt is labelled for the
 * current input method.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour
{

    public Text coinCounter;
    public Text timer;
    public Text distanceCounter;

    public Image roulette;
    public Image rouletteItem;
    public Text rouletteLabel;

    private Roulette rController;

    // Start is called before the first frame update
    void Start()
    {
        // Stays null if there is no Roulette on this object, and the roulette check below handles
        // that.
        rController = GetComponent<Roulette>(); 
    }

    // Update is called once per frame
    void Update()
    {
        if(coinCounter != null)
        {
            coinCounter.text = GameManager.coins.ToString();
        }
        if (timer != null)
        {
            // Ceil shows a partial second as a whole one, then zeros pad the text to three digits.
            // For example, 12.3 becomes "13" and then "013".
            timer.text = Mathf.Ceil(GameManager.timer).ToString();
            while (timer.text.Length < 3)
            {
                timer.text = "0" + timer.text;
            }

            // Below 10 seconds the timer blinks: Ceil(timer*3) steps every third of a second, and
            // even values turn it red. For example, 9.5 gives 28.5 → 29, which stays white, while
            // 9.3 gives 27.9 → 28, which is red.
            if (GameManager.timer * 3f < 30f && Mathf.Ceil(GameManager.timer * 3f) % 2f == 0)
            {
                timer.color = new Color32(255, 0, 0, 255);
            } else
            {
                timer.color = new Color32(255, 255, 255, 255);
            }
        }
        if (distanceCounter != null)
        {
            distanceCounter.text = GameManager.distance.ToString();
        }

        if(roulette != null && rouletteItem != null)
        {
            // Fully opaque at 50 coins or while the roulette is active. Otherwise the images fade
            // to alpha 80 and 60.
            if (GameManager.coins >= 50 || (rController != null && rController.active))
            {
                roulette.color = new Color32(220, 220, 220, 255);
                rouletteItem.color = new Color32(255, 255, 225, 255);
            } else
            {
                roulette.color = new Color32(220, 220, 220, 80);
                rouletteItem.color = new Color32(255, 255, 225, 60);
            }
        }
        if (rouletteLabel != null)
        {
            // Shown only at 50 coins or more, whether or not the roulette is active.
            rouletteLabel.enabled = GameManager.coins >= 50;

            // Grey for the first 0.16 of each whole second on the timer, which makes it flicker
            // once per second.
            if (GameManager.timer - Mathf.Floor(GameManager.timer) < .16)
            {
                rouletteLabel.color = new Color32(180, 180, 180, 255);
            }
            else
            {
                rouletteLabel.color = new Color32(255, 255, 255, 255);
            }

            // The prompt names the roulette input for the current method.
            if(CheckInputMethod.currentInputMethod == "Controller")
            {
                rouletteLabel.text = "L/R";
            }
            else
            {
                rouletteLabel.text = "CTRL";
            }
        }
    }
}
