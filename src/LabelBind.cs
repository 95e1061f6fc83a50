/*
 * Pushes a string to a bound UILabel: setting Data writes the label text, and Bind seeds Data from
 * the label's current text.
 */
using UnityEngine;

/// <summary>
/// Lable双向绑定
/// </summary>
public class LabelBind
{
    private UILabel _label;

    public UILabel Label
    {
        get
        {
            return _label;
        }
        private set
        {
            _label = value;
        }
    }

    private string _data;

    public string Data
    {
        get
        {
            return _data;
        }
        set
        {
            // Equal values skip the write; before Bind, Data is only stored.
            if (_data == value) { return; }
            _data = value;
            if (_label != null)
            {
                _label.text = _data;
            }
        }
    }

    public void Bind(UILabel lable)
    {
        if (lable != null)
        {
            _label = lable;
            _data = _label.text;
        }
    }
}
