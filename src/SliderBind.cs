/*
 * Pushes a float to a bound UISlider: Bind zeroes both the stored value and the slider, and each
 * changed Data is then written through.
 */
using UnityEngine;

/// <summary>
/// Slider双向绑定
/// </summary>
public class SliderBind
{
    private UISlider _slider;

    public UISlider Slider
    {
        get
        {
            return _slider;
        }
        set
        {
            _slider = value;
        }
    }

    public void Bind(UISlider slider)
    {
        // Data resets even when slider is null, and any slider bound earlier stays bound.
        _data = 0;
        if (slider != null)
        {
            _slider = slider;
            _slider.value = 0;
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
            if (_data == value) { return; }
            _data = value;
            if (_slider != null)
            {
                _slider.value = _data;
            }
        }
    }
}
