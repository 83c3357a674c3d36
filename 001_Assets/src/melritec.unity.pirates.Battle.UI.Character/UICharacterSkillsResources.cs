/*
 * Extends the skill panel with trophy and crystal labels. When the crystal count changes, Update
 * animates the label from the stored crystal money to the new count over one second. The handler
 * is subscribed in Init and removed in OnDestroy, which relies on m_Player having been set by
 * Init.
 */
using UnityEngine;

using melritec.unity.pirates.UI.Character;

namespace melritec.unity.pirates.Battle.UI.Character
{
	public class UICharacterSkillsResources : UICharacterSkills
	{
		public UILabel			TrophyLabel;
		public UILabel			CrystalsLabel;

		private BattlePlayer	m_Player;

		private bool			m_UpdateCrystals	= false;
		private int				m_FromCrystals;
		private int				m_ToCrystals;
		private float			m_UpdateCrystalsTime;
		private float			m_UpdateCrystalsTotalTime = 1.0f;

		public UICharacterSkillsResources()
		{
		}

		protected override void Update()
		{
			base.Update();

			if (m_UpdateCrystals)
			{
				m_UpdateCrystalsTime += Time.deltaTime;

				// Linear count-up: from 100 to 200, the label shows 150 after 0.5 s. Mathf.Lerp
				// clamps t at 1, so the final frame shows exactly the target.
				CrystalsLabel.text = ((int)Mathf.Lerp(m_FromCrystals, m_ToCrystals, m_UpdateCrystalsTime / m_UpdateCrystalsTotalTime)).ToString();

				if (m_UpdateCrystalsTime >= m_UpdateCrystalsTotalTime)
				{
					m_UpdateCrystals = false;
				}
			}
		}

		public override void Init(BattlePlayer player, string heroName)
		{
			base.Init(player, heroName);

			TrophyLabel.text = player.Trophy.ToString();
			CrystalsLabel.text = player.Crystals.ToString();

			m_Player = player;
			player.OnResourceChange += ResourceChangeHandler;
		}

		/// <summary>
		/// Only crystal changes are handled; other resource types are ignored.
		/// </summary>
		private void ResourceChangeHandler(ResourceTypes resType, int count)
		{
			switch (resType)
			{
			case ResourceTypes.Crystals:
				// The start value comes from the global player resources, not from the label's
				// current text.
				m_FromCrystals = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
				m_ToCrystals = count;

				m_UpdateCrystalsTime = 0;
				m_UpdateCrystals = true;
				break;
			}
		}

		private void OnDestroy()
		{
			m_Player.OnResourceChange -= ResourceChangeHandler;
		}
	}
}
