using UnityEngine;

/// <summary>
/// The pause state; SceneFader clears it when a scene fades in.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    public static bool paused = false;
}
