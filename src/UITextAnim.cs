using UnityEngine;

/// <summary>
/// Cycles its UILabel's text through Txts, one step every Interval seconds, from the first text
/// each time the object is shown.
/// </summary>
public class UITextAnim : MonoBehaviour
{
    public float Interval;
    public string[] Txts;
    private UILabel label;
    private int index;
    private float timer;

    private void Awake()
    {
        this.label = base.GetComponent<UILabel>();
    }
    private void OnEnable()
    {
        this.index = 0;
        this.timer = 0f;
        this.Show();
    }
    private void Update()
    {
        this.timer += Time.deltaTime;
        if (this.timer < this.Interval)
        {
            return;
        }
        this.timer -= this.Interval;
        this.index = (this.index + 1) % this.Txts.Length;
        this.Show();
    }
    /// <summary>
    /// Txts may not be set yet: AddComponent enables the label before its owner sets them.
    /// </summary>
    private void Show()
    {
        if (this.Txts != null)
        {
            this.label.text = this.Txts[this.index];
        }
    }
}
