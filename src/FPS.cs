using UnityEngine;

/// <summary>
/// Writes the frame rate into the UILabel on its object about twice a second.
/// </summary>
public class FPS : MonoBehaviour
{
    private const float UpdateInterval = 0.5f;
    private UILabel label;
    private int frames;
    private float elapsed;

    private void Awake()
    {
        this.label = base.GetComponent<UILabel>();
    }
    private void Update()
    {
        this.frames++;
        this.elapsed += Time.unscaledDeltaTime;
        if (this.elapsed < UpdateInterval)
        {
            return;
        }
        this.label.text = "FPS:" + Mathf.RoundToInt(this.frames / this.elapsed);
        this.frames = 0;
        this.elapsed = 0f;
    }
}
