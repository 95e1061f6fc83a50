using System.Collections;
using Game;
using UnityEngine;

/// <summary>
/// The count-down before kick-off and after half time: GameObj_MatchStart shows the seconds left
/// on GameObj_CountDown's label, one a second, then hides and raises StartMatch (the kick-off
/// whistle). UIMatch sets the wording of Label_StartDesc.
/// </summary>
public class UIStartCountdown
{
    private MatchUINode node;
    private BaseUI mainui;
    private UILabel countLabel;
    private IEnumerator coroutine;

    public UIStartCountdown(MatchUINode node, BaseUI mainui)
    {
        this.node = node;
        this.mainui = mainui;
        this.countLabel = node.GameObj_CountDown.GetComponent<UILabel>();
        this.node.GameObj_MatchStart.SetActive(false);
    }
    /// <summary>
    /// A new count-down replaces a running one; zero or fewer seconds starts at once. After half
    /// time the input, hidden by UIMatch.MiddleMatch, is shown again.
    /// </summary>
    public void StartCountdown(int seconds, bool isHalfTime)
    {
        if (this.coroutine != null)
        {
            this.mainui.StopCoroutine(this.coroutine);
        }
        this.coroutine = this.Countdown(seconds, isHalfTime);
        this.mainui.StartCoroutine(this.coroutine);
    }
    private IEnumerator Countdown(int seconds, bool isHalfTime)
    {
        this.node.GameObj_MatchStart.SetActive(true);
        for (int left = seconds; left > 0; left--)
        {
            this.countLabel.text = left.ToString();
            yield return new WaitForSeconds(1f);
        }
        this.node.GameObj_MatchStart.SetActive(false);
        this.coroutine = null;
        if (isHalfTime)
        {
            UIMatch match = this.mainui as UIMatch;
            if (match != null)
            {
                match.ShowInput();
            }
        }
        Singleton<MatchEventDispatcher>.Instance.TrigerEvent(MatchEventKey.StartMatch, null);
    }
}
