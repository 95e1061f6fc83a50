/*
 * Pushes a float to a bound UIScrollBar; Bind resets both the stored value and the bar to 0.
 */
using UnityEngine;

/// <summary>
/// ScrollBar双向绑定
/// </summary>
public class ScrollBarBind
{
    private UIScrollBar _sliderBar;

    public UIScrollBar SliderBar
    {
        get
        {
            return _sliderBar;
        }
        set
        {
            _sliderBar = value;
        }
    }

    public void Bind(UIScrollBar slider)
    {
        _data = 0;
        if (slider != null)
        {
            _sliderBar = slider;
            _sliderBar.value = 0;
        }
    }

    private float _data;

    public float Data
    {
        get
        {
            return _data;
        }
        set
        {
            // Exact float equality skips redundant writes, so setting 0 right after Bind does
            // nothing because Data is already 0.
            if (_data == value) { return; }
            _data = value;
            if (_sliderBar != null)
            {
                _sliderBar.value = _data;
            }
        }
    }
}
