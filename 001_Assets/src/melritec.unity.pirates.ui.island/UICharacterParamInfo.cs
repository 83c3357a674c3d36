/*
 * Drop-down window for character parameter info. Start wires the close button to Hide, and Init
 * runs the base setup before filling the title with localized text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.ui.island
{
	public class UICharacterParamInfo : DropDownWindow
	{
		public UIButtonClick Close;
		public TMPro.TextMeshPro Title;
		public List<CharacterParamData> CharacterParamList = new List<CharacterParamData>();

		private void Start()
		{
			Close.AddCallback(ClosePressHandler);
		}

		public override void Init()
		{
			base.Init();

			Title.text = LocalizationManager.GetText("InfoParamTitle");
		}

		private void ClosePressHandler(object sender)
		{
			Hide();
		}
	}


	/// <summary>
	/// Pairs a title label with a description label for one entry in the window's list.
	/// </summary>
	[System.Serializable]
	public class CharacterParamData
	{
		public UILabel Title;
		public UILabel Description;
	}

}
