using UnityEngine;

/// <summary>
/// Base of every screen that UIManager creates: Awake runs OnAwake, each show runs OnOpen, going
/// inactive runs OnClose. Subclasses keep their own Update and Init, so neither is declared here.
/// </summary>
public class BaseUI : MonoBehaviour
{
    public enum EUIType
    {
        Normal,
        PromptUI,
    }
    protected EUIType uiType = EUIType.Normal;
    /// <summary>
    /// Set by screens that are rebuilt on each open: UIManager destroys them on close instead of
    /// hiding them.
    /// </summary>
    public bool IsDestroy { get; set; }

    private void Awake()
    {
        this.OnAwake();
    }
    private void OnDisable()
    {
        this.OnClose();
    }
    protected virtual void OnAwake()
    {
    }
    protected virtual void OnOpen()
    {
    }
    protected virtual void OnClose()
    {
    }
    protected virtual void OnInfoUpdate(message.MsgType method)
    {
    }
    public void Open()
    {
        this.OnOpen();
    }
    public void Hide()
    {
        base.gameObject.SetActive(false);
    }
    /// <summary>
    /// Tells the screen that the data of a reply has arrived.
    /// </summary>
    public void InfoUpdate(message.MsgType method)
    {
        this.OnInfoUpdate(method);
    }
    public virtual void OnDestroy()
    {
    }
}
