/*
 * Drop-down window listing a character's active skills: Init localizes the title, initializes each
 * skill entry and shows the window, and the close button hides it.
 */
using UnityEngine;
using melritec.unity.pirates.windows;
using TMPro;

namespace melritec.unity.pirates.ui.island
{
	public class UICharacterActiveSkillsInfo : DropDownWindow 
	{
		public UIButtonClick			Close;
		public TextMeshPro				Title;
		public UICharacterSkillInfo[]	SkillsInfo;


		void Start() 
		{
			Close.AddCallback(ClosePressHandler);
		}

		public override void Init ()
		{
			base.Init ();
			Title.text = LocalizationManager.GetText ("InfoActiveSkillsTitle");
			foreach (var skill in SkillsInfo) 
			{
				skill.Init ();
			}
			Show ();
		}

		void ClosePressHandler(object sender)
		{
			Hide ();
		}


	}
}
