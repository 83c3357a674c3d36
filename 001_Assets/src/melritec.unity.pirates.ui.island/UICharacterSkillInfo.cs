/*
 * Fills a skill info panel from its SkillType. The enum name is used as the icon sprite name and
 * as the title's localization key. The description is the localized "<type>_Description" template,
 * formatted with the skill's parameters, followed by the localized hero-level unlock text.
 */
using UnityEngine;
using melritec.unity.pirates.activeSkills;


namespace melritec.unity.pirates.ui.island
{
	public class UICharacterSkillInfo : UnityEngine.MonoBehaviour
	{
		public UILabel Title;
		public UILabel Description;
		public UISprite Icon;
		public ActiveSkillType SkillType;


		public void Init()
		{
			Icon.spriteName = SkillType.ToString();

			Title.text = LocalizationManager.GetText(SkillType.ToString());
            // A skill value above 1 passes value and cooldown as {0} and {1}; otherwise only the
            // cooldown is passed, as {0}.
            if(ActiveSkillsData.GetActiveSkillParam(SkillType).SkillValue > 1)
            {
		        // For example, an unlock level of 5 appends " <HeroLevel text> 5." after the
		        // formatted template.
		        Description.text = string.Format(LocalizationManager.GetText(SkillType + "_Description"),
		                                         ActiveSkillsData.GetActiveSkillParam(SkillType).SkillValue,
		                                         ActiveSkillsData.GetActiveSkillParam(SkillType).Cooldown) + " " +
                                   string.Format("{0} {1}", 
                                                 LocalizationManager.GetText("HeroLevel"), 
                                                 ActiveSkillsData.GetActiveSkillParam(SkillType).OpenAtHeroLevel) + ".";
            }else{
		        Description.text = string.Format(LocalizationManager.GetText(SkillType + "_Description"),
		                                         ActiveSkillsData.GetActiveSkillParam(SkillType).Cooldown) + " " +
                                   string.Format("{0} {1}", 
                                                 LocalizationManager.GetText("HeroLevel"), 
                                                 ActiveSkillsData.GetActiveSkillParam(SkillType).OpenAtHeroLevel) + ".";
            }
		}
	}
}
