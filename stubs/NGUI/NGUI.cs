// Stand-in for NGUI's widgets (UIWidget, UISprite, UITexture, UILabel) and UIButtonMessage: they keep their state; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color { get; set; } = Color.white;
}

public class UISprite : UIWidget
{
}

public class UITexture : UIWidget
{
}

public class UILabel : UIWidget
{
    public string text { get; set; } = "";
}

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    void OnClick()
    {
        if (!string.IsNullOrEmpty(functionName))
        {
            (target != null ? target : gameObject).SendMessage(functionName, gameObject);
        }
    }
}
