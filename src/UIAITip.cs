/*
 * Shows a looping animated tip while the match is in AI-managed mode. The constructor adds a text
 * animation to the tip label and hides the tip. It also subscribes to the AIManaged event, whose
 * handler copies GameData's IsAIManaged flag into the tip's visibility.
 */
using Game;

public class UIAITip
{
    private MatchUINode node;
    private UITextAnim txtanim;
    public UIAITip(MatchUINode node)
	{
        this.node = node;
        this.txtanim = node.Label_AITip.gameObject.AddComponent<UITextAnim>();
        this.txtanim.Interval = 0.3f;
        this.txtanim.Txts = new string[]{"自动托管中",
                "自动托管中.",
                "自动托管中..",
                "自动托管中..."};
        this.node.GameObj_AITip.gameObject.SetActive(false);
        Singleton<MatchEventDispatcher>.Instance.AttachEvent(MatchEventKey.AIManaged, OnAIManaged);
	}
	
    public void Reset()
	{
        this.node.GameObj_AITip.gameObject.SetActive(false);
	}
	
    private void OnAIManaged(MatchEventData data)
    {
        this.node.GameObj_AITip.SetActive(Singleton<GameData>.Instance.IsAIManaged);
    }
}
