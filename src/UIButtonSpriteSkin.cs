/*
 * Switches a button between its Btn1 normal child and its Btn1_p pressed child, replaying the
 * pressed child's UIPlayTween from the start on each press. CheckSupport lets callers add this
 * component only when Btn1_p exists.
 */
using UnityEngine;

/// <summary>
/// button皮肤
/// </summary>
public class UIButtonSpriteSkin : MonoBehaviour
{
    public GameObject Normal;
    public GameObject Down;

    private UIPlayTween playtween;

    void Awake()
    {
        // Both children must exist, or .gameObject on a null Find result throws.
        Normal = transform.Find("Btn1").gameObject;
        Down = transform.Find("Btn1_p").gameObject;

        playtween = Down.GetComponent<UIPlayTween>();
        if (playtween != null)
        {
            playtween.resetOnPlay = true;
            playtween.resetIfDisabled = true;
        }
        setNormal();
    }

    public void setNormal()
    {
        Normal.gameObject.SetActive(true);
        Down.gameObject.SetActive(false);
    }

    public void setDown()
    {
        Normal.gameObject.SetActive(false);
        Down.gameObject.SetActive(true);

        if (playtween != null)
        {
            playtween.Play(true);
        }
    }

    public static bool CheckSupport(Transform t)
    {
        Transform f = t.Find("Btn1_p");
        return f != null;
    }
}
