/*
 * Fades a full-screen black image out when a scene starts and back in before a new scene loads.
 * Start turns the image on and runs FadeIn, which also resets the time scale and pause flag.
 * FadeTo and FadeToFromDeath both run FadeOut, which loads the scene once the fade reaches 1. The
 * death variant also lets entities move again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneFader : MonoBehaviour
{
    public Image image;
    public AnimationCurve fadeCurve;
    public float speed = 0.5f;
    public static SceneFader instance;

    private void Start()
    {
        image.enabled = true;
        StartCoroutine(FadeIn());
    }

    public void FadeTo(string sceneName)
    {
        StartCoroutine(FadeOut(sceneName, ""));
    }

    public void FadeToFromDeath(string sceneName)
    {
        StartCoroutine(FadeOut(sceneName, "death"));
    }

    IEnumerator FadeIn()
    {
        // Sets timeScale back to 1 so Time.deltaTime is nonzero. At a time scale of 0 this loop
        // would never advance.
        Time.timeScale = 1f;
        PauseMenu.paused = false;
        float t = 1f;

        while (t > 0f)
        {
            t -= Time.deltaTime * speed;
            // Alpha comes from fadeCurve at t. With speed 0.5, t falls from 1 to 0 in about two
            // seconds.
            image.color = new Color(0f, 0f, 0f, fadeCurve.Evaluate(t));
            yield return 0;
        }

        image.enabled = false;
    }
    
    IEnumerator FadeOut(string sceneName, string kind)
    {
        image.enabled = true;
        float t = 0f;

        while (t < 1f)
        {
            t += Time.deltaTime * speed;
            image.color = new Color(0f, 0f, 0f, fadeCurve.Evaluate(t));
            yield return 0;
        }

        SceneManager.LoadScene(sceneName);
        // Only the death path turns entity movement back on, right after the load is requested.
        if (kind == "death")
        {
            GameManager.allowEntityMovement = true;
        }
    }
}
