using UnityEngine;

public class CheckInputMethod : MonoBehaviour
{
    public static string currentInputMethod = "Keyboard";

    // Update is called once per frame
    void Update()
    {
        // A held joystick button means a controller; any other key going down means the keyboard.
        for (int i = 0; i < 20; i++)
        {
            if (Input.GetKey("joystick button " + i.ToString()))
            {
                currentInputMethod = "Controller";
                return;
            }
        }
        if (Input.anyKeyDown)
        {
            currentInputMethod = "Keyboard";
        }
    }
}
