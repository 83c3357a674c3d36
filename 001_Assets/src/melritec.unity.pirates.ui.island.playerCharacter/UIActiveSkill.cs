/*
 * Holds the inspector-assigned widgets of one active-skill entry and its click handler, plus a
 * skill type set from code.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects;

namespace melritec.unity.pirates.ui.island.playerCharacter
{
	public class UIActiveSkill : MonoBehaviour 
	{
		public UISprite             SkillIcon;
		public UILabel              SkillName;
		public UILabel              SkillDescription;
		public SkillTypes			SkillType { get; set; }
		public UIButtonClick		SkillClickHandler;

	}
}
