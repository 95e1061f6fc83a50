// Stand-in for the NGUI plug-in (not NGUI): widgets hold what the client sets; nothing is drawn.
using UnityEngine;

/// <summary>Base of the drawn widgets: holds a colour only.</summary>
public class UIWidget : MonoBehaviour
{
    public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
}

/// <summary>Text as the client sets it, NGUI colour markup and newlines included, read back unchanged.</summary>
public class UILabel : UIWidget
{
    public string text { get; set; } = "";
}

/// <summary>A sprite by name; there is no atlas lookup.</summary>
public class UISprite : UIWidget
{
    string mSpriteName = "";

    /// <summary>Never null: a null name is kept as "".</summary>
    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value ?? ""; }
    }

    /// <summary>The atlas set on the sprite, or null.</summary>
    public UIAtlas atlas { get; set; }
}

/// <summary>A texture widget: holds its texture.</summary>
public class UITexture : UIWidget
{
    public Texture mainTexture { get; set; }
}

/// <summary>An atlas: a type only, nothing is looked up in it.</summary>
public class UIAtlas : MonoBehaviour
{
}
