/*
 * Pop-up with three statistics pages for one role: today, week and career. The pages are filled
 * once from the game module's last ViewRoleStatistic reply. They sit side by side in a clipped
 * scroll view. The arrows move curTabIndex, SetDot wraps it across the three dots, and
 * SetItemPostion slides the view. A drag that centres a page reports it through OnCenter, so the
 * arrows and dots follow. Closing restores the role model that UIRoleCenter hid before opening
 * this panel.
 */
using UnityEngine;
using System.Collections.Generic;
using message;

public class UIRoleCenterRecord : BaseUI
{
    RoleCenterRecordUINode ui;
    UIPlayTween playTween;

    GameObject lightDotObj;
    List<GameObject> dotObjList;
    int curTabIndex = 0;
    m_view_role_statistic_toc viewRoleStatistic;
    List<RoleCenterRecordItem> itemList;
    /// <summary>
    /// Clip panel of the scroll view; SetItemPostion looks it up itself if it is still unset.
    /// </summary>
    UIPanel panel;
    UICenterOnChild onChild;
    protected override void OnAwake()
    {
        base.OnAwake();
        ui = new RoleCenterRecordUINode();
        ui.InitListen(transform);
        IsDestroy = true;
        ui.m_Button_Close.onClick = OnCloseBtnClick;
        ui.m_Button_LeftArrow.onClick = OnLeftArrowClick;
        ui.m_Button_RightArrow.onClick = OnRightArrowClick;
        playTween = GetComponent<UIPlayTween>();

        lightDotObj = ui.GameObj_HighLight;
        dotObjList = new List<GameObject>();
        dotObjList.Add(ui.GameObj_Dark_0);
        dotObjList.Add(ui.GameObj_Dark_1);
        dotObjList.Add(ui.GameObj_Dark_2);

        itemList = new List<RoleCenterRecordItem>();

        // Each page object gets a new RoleCenterRecordItem bound to its node. List order 0 to 2
        // matches the dots and the page numbers passed to SetItemInfo.
        itemList.Add(ui.Obj_Item_0_RoleCenterRecordItem.AddComponent<RoleCenterRecordItem>());
        itemList[0].SetUINode(ui.Item_0_RoleCenterRecordItem);
        itemList.Add(ui.Obj_Item_1_RoleCenterRecordItem.AddComponent<RoleCenterRecordItem>());
        itemList[1].SetUINode(ui.Item_1_RoleCenterRecordItem);
        itemList.Add(ui.Obj_Item_2_RoleCenterRecordItem.AddComponent<RoleCenterRecordItem>());
        itemList[2].SetUINode(ui.Item_2_RoleCenterRecordItem);
        curTabIndex = 0;
        SetDot(ref curTabIndex);
        // This first call runs before panel is assigned, so SetItemPostion has to look the panel
        // up itself.
        SetItemPostion(curTabIndex);

        panel = ui.ScrollView_Item.GetComponent<UIPanel>();
		onChild = ui.Trans_Item.GetComponent<UICenterOnChild>();
        // A drag that centres a page reports it here, keeping curTabIndex in step with the view.
        onChild.onCenter = OnCenter;
        // The statistics must already be stored in the game module. UIRoleCenter opens this panel
        // only after the reply has arrived.
        RefreshUI();
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        AudioManager.Instance.PlaySoundOnce("ui_dialogbox", 1f);
        // Each open sets local z to -314 and replays the tween from its start.
        transform.localPosition = new Vector3(0, 0, -314.0f);
        if (playTween != null)
        {
            playTween.resetOnPlay = true;
            playTween.Play(true);
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    void OnCloseBtnClick(BaseUIButton btn)
    {
        AudioManager.Instance.PlaySoundOnce("ui_closenotice", 1f);
        IsDestroy = true;
        Singleton<UIManager>.Instance.CloseUI<UIRoleCenterRecord>();
        // Brings back the role model that was hidden when this panel opened.
        UIRoleCenter.SetModelActive(true);
    }

    void OnLeftArrowClick(BaseUIButton btn)
    {
        AudioManager.Instance.PlaySoundOnce("ui_closenotice", 1f);
        curTabIndex--;
        SetDot(ref curTabIndex);
        SetItemPostion(curTabIndex);
    }

    void OnRightArrowClick(BaseUIButton btn)
    {
        AudioManager.Instance.PlaySoundOnce("ui_closenotice", 1f);
        curTabIndex++;
        SetDot(ref curTabIndex);
        SetItemPostion(curTabIndex);
    }

    void RefreshUI()
    {
        viewRoleStatistic = Singleton<GameModule>.Instance.m_viewRoleStatistic;
        // With no stored reply, the pages keep their existing text.
        if (viewRoleStatistic == null)
        {
            return;
        }
        string type0 = "今日数据";
        string matchCount0 = viewRoleStatistic.today_record.match_count.ToString();
        // Record shown as wins/draw/failure, for example 7/3/10.
        string careerRecord0 = viewRoleStatistic.today_record.wins + "/" + viewRoleStatistic.today_record.draw + "/" + viewRoleStatistic.today_record.failure;
        // Win rate in percent: 7 wins in 20 matches gives 35, shown as 35.0%. Zero matches gives 0
        // instead of dividing by zero.
        float prec0 = viewRoleStatistic.today_record.match_count == 0 ? 0 : viewRoleStatistic.today_record.wins * 100f / viewRoleStatistic.today_record.match_count;
        string winPrec0 = prec0.ToString("#0.0") + "%";
        // Score per match, divided by 100: a score of 1800 over 20 matches is 1800 / 2000 = 0.9,
        // shown as 0.9. Zero matches gives 0.
        float rate0 = viewRoleStatistic.today_record.match_count == 0 ? 0 : viewRoleStatistic.today_record.score / (float)(viewRoleStatistic.today_record.match_count * 100);
        string gradeRate0 = rate0.ToString("#0.0");
        string mvp0 = viewRoleStatistic.today_record.mvp_count.ToString();
        string gold0 = viewRoleStatistic.today_record.goal_count.ToString();
        string assist0 = viewRoleStatistic.today_record.assist_count.ToString();
        string intercept0 =  viewRoleStatistic.today_record.intercept_count.ToString();
        string steal0 = viewRoleStatistic.today_record.steal_count.ToString();
        // The first argument is the page number 0. The week and career blocks below repeat the
        // same formulas on their own records, with 1 and 2.
        itemList[0].SetItemInfo(0, type0, matchCount0, careerRecord0, winPrec0, gradeRate0, mvp0, gold0, assist0, intercept0, steal0);

        string type1 = "周记录";
        string matchCount1 = viewRoleStatistic.week_record.match_count.ToString();
        string careerRecord1 = viewRoleStatistic.week_record.wins + "/" + viewRoleStatistic.week_record.draw + "/" + viewRoleStatistic.week_record.failure;
        float prec1 = viewRoleStatistic.week_record.match_count == 0 ? 0 : viewRoleStatistic.week_record.wins * 100f / viewRoleStatistic.week_record.match_count;
        string winPrec1 = prec1.ToString("#0.0") + "%";
        float rate1 = viewRoleStatistic.week_record.match_count == 0 ? 0 : viewRoleStatistic.week_record.score / (float)(viewRoleStatistic.week_record.match_count * 100);
        string gradeRate1 = rate1.ToString("#0.0");
        string mvp1 = viewRoleStatistic.week_record.mvp_count.ToString();
        string gold1 = viewRoleStatistic.week_record.goal_count.ToString();
        string assist1 = viewRoleStatistic.week_record.assist_count.ToString();
        string intercept1 = viewRoleStatistic.week_record.intercept_count.ToString();
        string steal1 = viewRoleStatistic.week_record.steal_count.ToString();
        itemList[1].SetItemInfo(1, type1, matchCount1, careerRecord1, winPrec1, gradeRate1, mvp1, gold1, assist1, intercept1, steal1);

        string type2 = "生涯记录";
        string matchCount2 = viewRoleStatistic.career_record.match_count.ToString();
        string careerRecord2 = viewRoleStatistic.career_record.wins + "/" + viewRoleStatistic.career_record.draw + "/" + viewRoleStatistic.career_record.failure;
        float prec2 = viewRoleStatistic.career_record.match_count == 0 ? 0 : viewRoleStatistic.career_record.wins * 100f / viewRoleStatistic.career_record.match_count;
        string winPrec2 = prec2.ToString("#0.0") + "%";
        float rate2 = viewRoleStatistic.career_record.match_count == 0 ? 0 : viewRoleStatistic.career_record.score / (float)(viewRoleStatistic.career_record.match_count * 100);
        string gradeRate2 = rate2.ToString("#0.0");
        string mvp2 = viewRoleStatistic.career_record.mvp_count.ToString();
        string gold2 = viewRoleStatistic.career_record.goal_count.ToString();
        string assist2 = viewRoleStatistic.career_record.assist_count.ToString();
        string intercept2 = viewRoleStatistic.career_record.intercept_count.ToString();
        string steal2 = viewRoleStatistic.career_record.steal_count.ToString();
        itemList[2].SetItemInfo(2, type2, matchCount2, careerRecord2, winPrec2, gradeRate2, mvp2, gold2, assist2, intercept2, steal2);
    }

    void SetDot(ref int index)
    {
        // Same wrapping as the arrows expect: 3 becomes 0, and -1 becomes the last dot.
        index = index % dotObjList.Count;
        if (index == -1)
        {
            index = dotObjList.Count - 1;
        }
        for (int i = 0; i < dotObjList.Count; i++)
        {
            if (index == i)
            {
                lightDotObj.transform.parent = dotObjList[i].transform;
                lightDotObj.transform.localPosition = Vector3.zero;
                lightDotObj.transform.localScale = Vector3.one;
            }
        }
    }

    void SetItemPostion(int index)
    {
        // Pages are 810 units apart. Index 2 puts the view at x -1620 and the clip offset at 1620.
        // The content and its clip window shift by opposite amounts, so the third page appears
        // where the first one was.
        float xValue = index * -810;
        Vector3 pos = ui.ScrollView_Item.transform.localPosition;
        pos.x = xValue;
        ui.ScrollView_Item.transform.localPosition = pos;

        if (panel == null)
        {
            panel = ui.ScrollView_Item.GetComponent<UIPanel>();
        }
        if (panel == null)
        {
            return;
        }
        panel.clipOffset = new Vector2(-xValue, 0);
    }

	void OnCenter(GameObject go)
    {
        // Centring on an object without a RoleCenterRecordItem is ignored.
        if (go == null)
        {
            return;
        }
        RoleCenterRecordItem item = go.GetComponent<RoleCenterRecordItem>();
		if(item == null)
        {
            return;
        }
        // The centred page becomes the current one, so the next arrow tap steps from it.
        curTabIndex = item.index;
        // Moves the highlight dot to match the page the drag settled on.
        SetDot(ref curTabIndex);
    }
}
