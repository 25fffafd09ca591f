// Stand-in for the NGUI plug-in (Tasharen Entertainment): widgets that keep their text, sprite,
// colour and alpha, panels, a slider that tells its receiver when its value changes, a toggle,
// the UICamera's selection and RealTime (time that runs while the game is paused). Nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100;
    public float alpha { get => color.a; set => color.a = value; }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public string spriteName = "";
}

public class UITexture : UIWidget { }

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
}

public class UISlider : MonoBehaviour
{
    float _value = 1f;
    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";

    public float value
    {
        get => _value;
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == _value) return;
            _value = v;
            if (eventReceiver) eventReceiver.SendMessage(functionName, null, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public class UIToggle : MonoBehaviour
{
    public bool value;
}

public class UICamera : MonoBehaviour
{
    public static GameObject selectedObject;
    public bool useTouch;
    public bool useMouse = true;
}

public static class RealTime
{
    public static float time => Time.realtimeSinceStartup;
    public static float deltaTime => Time.unscaledDeltaTime;
}
