/*
 * Tracks tutorial progress as the last completed guide number in PlayerSetting. The next guide is
 * that number plus one, and numbers above 3 mean finished. InitGameNewGuide restarts unfinished
 * guidance at Instruction. SetCompleteGuideId records a step, and CheckGameNewGuide then opens
 * UINewGuide for the next guide, pausing for Instruction. Finished players get AttackBtn.
 */
using System;
using UnityEngine;

public class NewGuideMgr : TsiU.TSingleton<NewGuideMgr>
{
	public NewGuideType CurrentGuideType{ get; private set; }

    public NewGuideMgr()
	{
	}

	public void InitGameNewGuide()
	{
		bool validate = false;
		validate = ValidateGuide();
		if (!validate)
		{
			int id = Singleton<PlayerSetting>.Instance.NewGuideId + 1;
			// Enum.Parse on a digit string yields the enum value with that number, so a stored 1
			// gives value 2.
			CurrentGuideType = (NewGuideType)Enum.Parse(typeof(NewGuideType), id.ToString(), ignoreCase: true);

			if (id <= 3)
			{
				// In this branch id is at most 3, so unfinished progress is reset to 0 and play
				// pauses under Instruction.
				Singleton<PlayerSetting>.Instance.NewGuideId = 0;
                CurrentGuideType = NewGuideType.Instruction;

                Singleton<GameModule>.Instance.RequestPauseGame(true);
			}
			Singleton<UIManager>.Instance.OpenUI<UINewGuide>();
            Debuger.Log("---->>> 当前引导等级>---- " + CurrentGuideType.ToString(),LogColor.lime);
		}
		else
		{
			CurrentGuideType = NewGuideType.AttackBtn;
		}
	}

	public void CheckGameNewGuide()
	{
		bool validate = false;
		validate = ValidateGuide();
		if (!validate)
		{
			int id = Singleton<PlayerSetting>.Instance.NewGuideId + 1;

            CurrentGuideType = (NewGuideType)Enum.Parse(typeof(NewGuideType), id.ToString(), ignoreCase: true);
            if (CurrentGuideType == NewGuideType.Instruction)
            {
                Singleton<GameModule>.Instance.RequestPauseGame(true);
            }
            Singleton<UIManager>.Instance.OpenUI<UINewGuide>();
        }
		else
		{
			CurrentGuideType = NewGuideType.AttackBtn;
		}
	}

	public void SetCompleteGuideId(NewGuideType type)
	{
		int i = (int)type;
		Singleton<PlayerSetting>.Instance.NewGuideId = i;
		CheckGameNewGuide();
	}

    public void SetGuideActive(bool isShow)
    {
        int id = Singleton<PlayerSetting>.Instance.NewGuideId + 1;
        NewGuideType newGuideType = (NewGuideType)Enum.Parse(typeof(NewGuideType), id.ToString(), ignoreCase: true);

        // The attack UI is toggled only while the next guide is AttackBtn.
        if(newGuideType == NewGuideType.AttackBtn)
        {
            UINewGuide uiNewGuide = Singleton<UIManager>.Instance.GetUI<UINewGuide>();
            if (uiNewGuide != null)
            {
                uiNewGuide.SetAttactionUIActive(isShow);
            }
        }
    }

	private bool ValidateGuide()
	{
		bool validate = false;

		int typeId = Singleton<PlayerSetting>.Instance.NewGuideId;
		// For example, a stored 3 gives 4 > 3, so every guide counts as done.
		validate = (typeId + 1 > 3);
			
		return validate;
	}
}
