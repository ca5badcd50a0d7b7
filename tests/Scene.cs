using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Small scenes on the engine stand-in; each test starts from an empty one.
public abstract class Scene
{
    protected Scene()
    {
        Engine.Reset();
        GameManager.gamemode = "level";
        GameManager.allowEntityMovement = true;
        GameManager.timerMax = 999f;
        GameManager.timerRate = 1f;
        GameManager.coins = 0;
        Settings.sfxVolume = 1f;
        Settings.musicVolume = 1f;
        CheckInputMethod.currentInputMethod = "Keyboard";
    }

    protected static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.Ceil(seconds * 60f - 0.001f); i++) { Engine.Step(1f / 60f); }
    }

    protected static GameObject Camera(float x = 0f)
    {
        GameObject camera = new GameObject("Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(x, 0f, 0f);
        return camera;
    }

    protected static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }
}
