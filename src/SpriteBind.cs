/*
 * Sets a UISprite's frame by number. Bind keeps the sprite name up to and including its last
 * underscore, and setting Data renames the sprite to that prefix plus the number. For example,
 * binding "icon_0" keeps "icon_", and Data 5 gives "icon_5".
 */
using UnityEngine;

/// <summary>
/// sprite贴图需要用xx_0 做双向数据绑定       没有别的sprite类型             （且不支持多图层）
/// </summary>
public class SpriteBind
{
    private UISprite _sprite;

    public UISprite Sprite
    {
        get
        {
            return _sprite;
        }
        private set
        {
            _sprite = value;
        }
    }

    /// <summary>
    /// 绑定（参照字符串中末尾为 _ 符号 后边带数据）
    /// </summary>
    public void Bind(UISprite sprite)
    {
        _data = 0;
        if (sprite != null)
        {
            _sprite = sprite;
            // A name without an underscore keeps any earlier prefix; if there is none, the name
            // becomes just the number.
            if (sprite.spriteName.Contains("_"))
            {
                _prevName = sprite.spriteName.Substring(0, sprite.spriteName.LastIndexOf('_') + 1);
                _altasKey = _sprite.atlas;
            }
        }
    }

    private int _data;

    public int Data
    {
        get
        {
            return _data;
        }
        set
        {
            // Bind resets Data to 0, so setting 0 right after Bind does not rename the sprite.
            if (_data == value) { return; }
            _data = value;
            if (_sprite != null)
            {
                _sprite.spriteName = _prevName + _data;
            }
        }
    }

    private string _prevName;

    private UIAtlas _altasKey;

    public UIAtlas Atlas
    {
        get
        {
            return _altasKey;
        }
        private set
        {
            _altasKey = value;
            _altasKey = _sprite.atlas;
        }
    }
}
