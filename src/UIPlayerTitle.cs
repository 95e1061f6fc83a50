using Game;
using UnityEngine;

/// <summary>
/// The title over a player in the match: its name and position. UIMiniMap places it each frame.
/// </summary>
public class UIPlayerTitle : MonoBehaviour
{
    public MatchPlayer player;
    private UILabel nameLabel;
    private UILabel posLabel;

    private void Awake()
    {
        this.nameLabel = base.transform.Find("Label_Name").GetComponent<UILabel>();
        this.posLabel = base.transform.Find("Label_Pos").GetComponent<UILabel>();
    }
    public void UpdateContent()
    {
        this.nameLabel.text = this.player.Name;
        this.posLabel.text = UIUtil.GetPosName(this.player.PlayerID);
    }
}
