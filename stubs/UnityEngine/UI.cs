// Stand-in for Unity's UI components (not Unity itself): plain holders of what the scripts set.
namespace UnityEngine.UI;

public class Graphic : Behaviour
{
    public Color color;

    public RectTransform rectTransform => GetComponent<RectTransform>();
}

public class Image : Graphic
{
    public Sprite sprite;
}

public class Text : Graphic
{
    public string text;
}

public class Shadow : Behaviour
{
    public Color effectColor;
}
