using UnityEngine;

/// <summary>
/// The item roulette on the HUD; UIManager shows it at full opacity while active.
/// </summary>
public class Roulette : MonoBehaviour
{
    public bool active;
}
