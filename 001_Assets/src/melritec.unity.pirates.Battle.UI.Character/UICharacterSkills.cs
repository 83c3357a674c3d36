/*
 * Battle panel for one player. It initializes the base character display and hooks round starts to
 * enable or disable skill buttons. For opponents it shows guild bonus badges. It creates skill
 * buttons in slot positions and sends clicks on the local player's skills into the input manager's
 * skill-selection state.
 */
using System.Collections.Generic;
using UnityEngine;

using melritec.unity.pirates.UI.Character;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.ActiveSkills;

namespace melritec.unity.pirates.Battle.UI.Character
{
	public class UICharacterSkills : UICharacter
	{
		public GameObject[]	SkillPositions;
		public GameObject	SkillSelectionObj;

		public UISprite		GuildBorder;
		public UISprite		GuildBG;
		public UISprite		GuildLine;
		public UISprite		ConnectorSprite;

		public GameObject	GuildParent;
		public UIGuildInfo	GuildPrefab;

		/// <summary>
		/// Vertical spacing between stacked guild badges.
		/// </summary>
		private float		m_Delta = 114.0f;

		public UICharacterSkills()
		{
		}

		public virtual void Init(BattlePlayer player, string heroName)
		{
			Init(heroName, player.Level, player.Experience, player.Trophy);

			// Each Init adds this handler, so every round start re-evaluates the skills of every
			// player in the battle.
			player.OnStartNextRound += NextTurnPlayer;

			// Guild badges are shown only for other players. Only positive percentages become
			// entries, giving zero, one or two badges.
			if (!player.ItsMe())
			{
				var data = new List<GuildData>();

				if (player.ShipAttackPercent > 0)
				{
					data.Add(new GuildData(melritec.unity.pirates.playerData.GuildBonusesData.GuildBonusTypes.IncreaseShipDamage, player.ShipAttackPercent));
				}

				if (player.ShipDefencePercent > 0)
				{
					data.Add(new GuildData(melritec.unity.pirates.playerData.GuildBonusesData.GuildBonusTypes.IncreaseShipDefence, player.ShipDefencePercent));
				}

				ShowGuildBonuses(data.ToArray());
			}
		}

		public ActiveSkill CreateSkill(BattlePlayer player, SkillTypes skillType, int cooldown, int cooldownLeft)
		{  
			// The player's current SkillCount picks the slot, so SkillPositions needs at least
			// SkillCount + 1 entries.
			var go = NGUITools.AddChild(SkillPositions[player.SkillCount], BattlePrefabsLibrary.Instance.GetActiveSkillPrefab(skillType));
            var result = go.GetComponent<ActiveSkill>();
			result.Init(player, skillType, cooldown, cooldownLeft);
            // Only the local player's skills get a click handler, so enemy skill buttons never
            // reach SelectSkill.
            if (player.ItsMe())
            	result.ClickHandler.OnMouseUpClick += ClickOnSkillHandler;
			return result;
		}

		public void SelectSkill(ActiveSkill skill)
		{
			// Ignored while moving input is disabled. The skill is handed to the state before that
			// state is made current.
			if (InputManager.Instance.EnableMovingInput)
			{
				InputManager.Instance.SelectPlayerSkillState.SelectSkill(skill);
				InputManager.Instance.SetState(InputManager.Instance.SelectPlayerSkillState);

				// The selection marker sits over the chosen skill until UnselectSkill moves it off
				// screen.
				SkillSelectionObj.transform.position = skill.transform.position;
			}
		}

        public void UnselectSkill()
        {
            SkillSelectionObj.transform.position = Constants.sOutOfScreen;
        }

		private void NextTurnPlayer(BattlePlayer player)
		{
			int[] players = player.PlayerBattle.GetPlayerIDs();
			
			foreach (int id in players)
			{
				var p = player.PlayerBattle.GetPlayer(id);

				foreach (var skill in p.GetSkills())
				{
					// A skill is enabled only if the player starting the round is the local
					// player, the skill belongs to the local player and the skill is available.
					// During an opponent's round, every skill is disabled.
					skill.SetSkillEnableState(player.ItsMe() && p.ItsMe() && skill.IsAvailable);
				}
			}
		}

		private void ClickOnSkillHandler(object sender)
		{
            // The sender must be a UIButtonClick on the same GameObject as an ActiveSkill;
            // otherwise the cast throws.
            var mouseClick = (UIButtonClick)sender;
            var skill = mouseClick.GetComponent<ActiveSkill>();

            SelectSkill(skill);
		}

		private void ShowGuildBonuses(GuildData[] data)
		{
			for (int i = 0; i < data.Length; ++i)
			{
				var go = Object.Instantiate(GuildPrefab);
				var guildInfo = go.GetComponent<UIGuildInfo>();

				guildInfo.transform.parent = GuildParent.transform;
				guildInfo.transform.localScale = Vector3.one;
				// Badges stack downward: index 0 sits at y = 7 and index 1 at y = 7 - 114 = -107.
				guildInfo.transform.localPosition = new Vector3(-2.0f, 7.0f - m_Delta * i ,0.0f);

				guildInfo.Label.text = string.Format("+{0}%", data[i].Percent.ToString());
				// Ship-damage bonuses use the "armory" sprite; every other type uses "forge".
				guildInfo.Icon.spriteName = data[i].Type == playerData.GuildBonusesData.GuildBonusTypes.IncreaseShipDamage ? "armory" : "forge";
			}

			// With one badge, the divider is hidden and the frame shrinks to fit. With two, the
			// frame keeps its authored size. With none, the whole frame is hidden.
			if (data.Length == 1)
			{
				GuildLine.gameObject.SetActive(false);
				GuildBorder.SetDimensions(115, 115);
				GuildBG.SetDimensions(110, 105);
			}
			else if (data.Length == 0)
			{
				GuildLine.gameObject.SetActive(false);
				GuildBorder.gameObject.SetActive(false);
				GuildBG.gameObject.SetActive(false);
				ConnectorSprite.gameObject.SetActive(false);
			}
		}

		private struct GuildData
		{
			public playerData.GuildBonusesData.GuildBonusTypes	Type;
			public int											Percent;

			public GuildData(playerData.GuildBonusesData.GuildBonusTypes type, int percent)
			{
				Type = type;
				Percent = percent;
			}
		}
	}
}
