/*
 * Shows one active skill in a cell. SetSkill stores the type, then sets the sprite and a
 * description built from a localized template and the skill's parameters.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.activeSkills;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.ui.island.playerCharacter
{
	public class UISkillCell:MonoBehaviour
	{
		public UISprite SpriteAnchor;
		public UILabel SkillDescription;
		public UIButtonClick ClickHandler;

		public SkillTypes SelectedSkillType{get;private set;}
		public int Index{get;set;}
         

		public void SetSkill(SkillTypes type)
		{
			SelectedSkillType = type;
			// SkillTypes.Max is treated as an empty slot, so the cell gets the generic background
			// sprite and no text.
			if (type == SkillTypes.Max){
				SpriteAnchor.spriteName = "skill_Bg";
				SkillDescription.text = string.Empty;
			}else{
				// The sprite is looked up by the enum's name.
				SpriteAnchor.spriteName = type.ToString();
                // When SkillValue is above 1, the template gets SkillValue as {0} and Cooldown as
                // {1}. At 1 or below it gets only Cooldown, as {0}.
                if (ActiveSkillsData.GetActiveSkillParam(type).SkillValue > 1)
                {
                    SkillDescription.text = string.Format(LocalizationManager.GetText(type + "_Description"),
                                                          ActiveSkillsData.GetActiveSkillParam(type).SkillValue,
                                                          ActiveSkillsData.GetActiveSkillParam(type).Cooldown);
                }
                else
                {
                    SkillDescription.text = string.Format(LocalizationManager.GetText(type + "_Description"),
                                                          ActiveSkillsData.GetActiveSkillParam(type).Cooldown);    
                }
			}
		}
	}
}
