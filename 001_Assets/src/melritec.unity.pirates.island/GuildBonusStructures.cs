/*
 * Gives island buildings a guild bonus that runs for a limited time, linking each building to the
 * shared guild bonus data through the bonus ID its subclass returns. When construction finishes,
 * live or from a save, it checks that ID's active bonus record. A running bonus brings back the
 * active animation and effects and subscribes to the bonus timer. Otherwise a floating contribute
 * button is spawned. Selecting, unselecting and upgrading fade that button out or in, and the main
 * menu gets a Contribute item. A static helper splits server upgrade rows into per-structure
 * arrays, and subclasses supply levels, level IDs and bonus percents.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.playerData.tables.structures;
using MelriTec.Data;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.timer;
using System;

namespace melritec.unity.pirates.island
{
    public abstract class GuildBonusStructures : IslandBuilding
    {
        /// <summary>
        /// Clip player for the "Active" and "Idel" states. Its transform is also the spawn point
        /// and parent of the bonus effect instance, and ActivateBonus and DeactivateBonus use it
        /// without a null check.
        /// </summary>
        public Animation Anim;
        public GameObject BonusActiveEff;
        /// <summary>
        /// Scene objects switched on by EffectParticalActivator when the bonus activates outside an
        /// upgrade, and switched off again by StopBonusesEffect.
        /// </summary>
        public GameObject[] ActiveEffect;

        /// <summary>
        /// The one spawned copy of BonusActiveEff. BonusEffActivator creates it only while this is
        /// null, and StopBonusesEffect destroys it.
        /// </summary>
        GameObject m_BonusActiveEff;
        /// <summary>
        /// Floating contribute button. It stays null until CreateButton runs, and the show and hide
        /// helpers do nothing while it is null.
        /// </summary>
        ResourceStructurePopUpMenu m_CollectResourceButton;

        /// <summary>
        /// Set by ActivateBonus and cleared by DeactivateBonus, then handed to the contribute
        /// window so it knows whether the bonus is running.
        /// </summary>
        protected bool m_BonusIsActive = false;

        #region abstaract

        public abstract int GetGuildLvl(int lvl);
        /// <summary>
        /// Callers in this class that pass no argument get lvl = 1 from this declared default. So
        /// GetBonusID() yields the level-1 bonus ID unless an override ignores lvl.
        /// </summary>
        public abstract int GetBonusID(int lvl = 1);
        public abstract int GetCurrentBonusPercent();
        public abstract int GetCurrentLevelID();

        protected abstract int GetNextBonusPercent();
        protected abstract int GetMaxBonusPercent();
        protected abstract int GetCurrentLevel();
        protected abstract int GetNextLevel();
        protected abstract int GetMaxLevel();
        protected abstract int GetCurLevelID();
        protected abstract int GetNextLevelID();
        protected abstract int GetMaxLevelID();

        /// <summary>
        /// Gives the parameter type shown in the first row of the info and upgrade windows. Inside
        /// this class, GetType() resolves to this member and not to object.GetType.
        /// </summary>
        protected abstract BuildingParamTypes GetType();

        #endregion


        #region static

        /// <summary>
        /// Each row's "structureType" string goes through Enum.Parse, which throws on a name
        /// StructureTypes lacks; rows of other types are skipped. Per-type counters are
        /// pre-incremented, so input order sets the index. For example, rows Forge, Armory, Forge
        /// give Forge indices 1 and 2 and Armory index 1. All three arrays are handed over even
        /// when empty.
        /// </summary>
        public static void SetGuildBonusUpgradesData(ISFSArray data)
        {
            List<ForgeUpgradesData> forgeList = new List<ForgeUpgradesData>();
            List<ManufactoryUpgradesData> manufactoryList = new List<ManufactoryUpgradesData>();
            List<ArmoryUpgradesData> armoryList = new List<ArmoryUpgradesData>();

            int forgeIndex = 0;
            int armoryIndex = 0;
            int manufactoryIndex = 0;

            foreach (SFSObject buildingLvl in data)
            {             
                StructureTypes structureType = (StructureTypes)Enum.Parse(typeof(StructureTypes), buildingLvl.GetUtfString("structureType"));

                switch ((StructureTypes)structureType)
                {
                    case StructureTypes.Forge:
                        ForgeUpgradesData forgeUpgrades = new ForgeUpgradesData(buildingLvl, ++forgeIndex, structureType);
                        forgeList.Add(forgeUpgrades);
                        break;
                    case StructureTypes.Armory:
                        ArmoryUpgradesData armoryUpgrades = new ArmoryUpgradesData(buildingLvl, ++armoryIndex, structureType);
                        armoryList.Add(armoryUpgrades);
                        break;
                    case StructureTypes.Manufactory:
                        ManufactoryUpgradesData manufactoryUpgrades = new ManufactoryUpgradesData(buildingLvl, ++manufactoryIndex, structureType);
                        manufactoryList.Add(manufactoryUpgrades);
                        break;
                }                  
            }

            Manufactory.SetManufactoryUpgradesData(manufactoryList.ToArray());
            Forge.SetForgeUpgradesData(forgeList.ToArray());
            Armory.SetArmoryUpgradesData(armoryList.ToArray());

        }

        #endregion

        /// <summary>
        /// Finishes construction, then chooses the visuals. An active record whose time has elapsed
        /// gets the button, one still running gets ActivateBonus, and no record gets the button.
        /// </summary>
        public override void OnApplyBuildingComplete()
        {
            base.OnApplyBuildingComplete();

            if (GuildBonusesData.GetAciveBonus(GetBonusID()) != null)
            {
                if (GuildBonusesData.BonusTimeIsElasped(GuildBonusesData.GetAciveBonus(GetBonusID()).ID, GuildBonusesData.GetAciveBonus(GetBonusID()).ActivateTime))
                {
                    CreateButton();
                }
                else
                {
                    ActivateBonus();
                }
            }
            else
            {
                CreateButton();
            }
        }      

        /// <summary>
        /// Same decision as OnApplyBuildingComplete, run when a completed building is restored from
        /// a save.
        /// </summary>
        public override void OnApplyBuildingCompleteFromSave()
        {
            base.OnApplyBuildingCompleteFromSave();

            if (GuildBonusesData.GetAciveBonus(GetBonusID()) != null)
            {
                if (GuildBonusesData.BonusTimeIsElasped(GuildBonusesData.GetAciveBonus(GetBonusID()).ID, GuildBonusesData.GetAciveBonus(GetBonusID()).ActivateTime))
                {
                    CreateButton();
                }
                else
                {
                    ActivateBonus();
                }
            }
            else
            {
                CreateButton();
            }
        }

        public override void UpgradeBuilding()
        {
            base.UpgradeBuilding();
            // HideButton has no guards, so the button fades out during an upgrade whatever the
            // bonus state.
            HideButton();
        }

        public override void SelectBuilding()
        {
            base.SelectBuilding();
            ShowButton(false);
        }

        public override void UnselectBuilding()
        {
            base.UnselectBuilding();
            ShowButton(true);
        }

        protected override void CreateMainMenu()
        {
            // An already built menu is kept as is, and nothing past the base menu is added while
            // constructing or upgrading.
            if (m_menuList.Count > 0 ) return;
            base.CreateMainMenu();
            
            if (BuildingIsConstructing || m_buildingIsUpgrading) return;

            AddMainMenuItem(ContributeHandler, MenuIconTypes.Contribute);
            SetMainMenuPosition();

            // Outside a guild, the last m_menuList entry keeps its colour but gets half alpha.
            // ContributeHandler then answers a click with a message instead of opening the window.
            if (!GameSettings.Instance.Player.IsInGuild)
                m_menuList[m_menuList.Count - 1].GetComponent<UISprite>().color = m_menuList[m_menuList.Count - 1].GetComponent<UISprite>().color * new Color(1f, 1f, 1f, 0.5f);
        }

        /// <summary>
        /// Three info rows: this building's bonus percent, then the bonus duration and reload time
        /// in seconds. The reload values come from the record for GetBonusID() with its default
        /// level.
        /// </summary>
        protected override BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            GuildBonusData guildBonusData = GuildBonusesData.GetGuildBonusesData(GetBonusID());

            BuildingInfo.InfoParams infoParams = new BuildingInfo.InfoParams(
                    new BuildingParamTypes[] { GetType(), BuildingParamTypes.BonusTime, BuildingParamTypes.BonusReloadTime },
                    new int[] { GetCurrentBonusPercent(), guildBonusData.BonusDurationSec, guildBonusData.BonusResumptionSec },
                    new int[] { 0, 0, 0 });
            return infoParams;
        }

        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            GuildBonusData curGuildBonusData = GuildBonusesData.GetGuildBonusesData(GetBonusID(GetCurrentLevel()));
            GuildBonusData nextGuildBonusData = GuildBonusesData.GetGuildBonusesData(GetBonusID(GetNextLevel()));
            GuildBonusData maxBonusData = GuildBonusesData.GetGuildBonusesData(GetBonusID(GetMaxLevel()));

            // Contribution lists for the current, next and maximum level IDs. Each list is
            // expected to hold a Gold or Rum entry, since Type and Amount are read from the entry
            // found without a null check.
            ContributionData[] curData = GuildBonusesData.GetContributionData(GetCurrentLevelID());
            ContributionData[] nextData = GuildBonusesData.GetContributionData(GetNextLevelID());
            ContributionData[] maxData = GuildBonusesData.GetContributionData(GetMaxLevelID());
            ContributionData curContrData = null;
            ContributionData nextContrData = null;
            ContributionData maxContrData = null;

            // Takes the first Gold or Rum entry. For example, if the current list's first such
            // entry is Rum 500, the row becomes GuildRum with 500 in the current column.
            for (int i = 0; i < curData.Length; i++)
            {
                if (curData[i].Type == GuildBonusesData.ContributionType.Gold || curData[i].Type == GuildBonusesData.ContributionType.Rum)
                {
                    curContrData = curData[i];
                    break;
                }
            }

            for (int i = 0; i < nextData.Length; i++)
            {
                if (nextData[i].Type == GuildBonusesData.ContributionType.Gold || nextData[i].Type == GuildBonusesData.ContributionType.Rum)
                {
                    nextContrData = nextData[i];
                    break;
                }
            }

            for (int i = 0; i < maxData.Length; i++)
            {
                if (maxData[i].Type == GuildBonusesData.ContributionType.Gold || maxData[i].Type == GuildBonusesData.ContributionType.Rum)
                {
                    maxContrData = maxData[i];
                    break;
                }
            }

            // The resource row type follows the current level's entry only; the next and max
            // columns just supply amounts.
            BuildingParamTypes res = BuildingParamTypes.GuildGold;
            if (curContrData.Type == GuildBonusesData.ContributionType.Rum)
            {
                res = BuildingParamTypes.GuildRum;
            }

            BuildingUpgradeBonusGuild windowInfo = IslandWindowsManager.Instance.ShowGuildBonusBuildingUpgradeWindow() as BuildingUpgradeBonusGuild;
            windowInfo.ShowBuildingUpgrade(this,
                                new BuildingParamTypes[] { GetType(), res },
                                new int[] { GetCurrentBonusPercent(), curContrData.Amount },
                                new int[] { GetNextBonusPercent(), nextContrData.Amount },
                                new int[] { GetMaxBonusPercent(), maxContrData.Amount });
            // The contribute section gets the whole next-level list, not only the Gold or Rum
            // entry.
            windowInfo.SetContribute(nextData);

            return windowInfo;
        }

        /// <summary>
        /// Menu Contribute action. Inside a guild it opens the contribute window with the current
        /// level ID, bonus ID, percent, building type, active flag and level. Otherwise it shows
        /// the GuildBonusReqGuild message.
        /// </summary>
        protected virtual void ContributeHandler(object sender)
        {
            if (GameSettings.Instance.Player.IsInGuild)
            {
                IslandBonusContribute contributeWindow = IslandWindowsManager.Instance.ShowGuildBonusContributeWindow() as IslandBonusContribute;
                contributeWindow.Init(GetCurrentLevelID(), GetBonusID(), GetCurrentBonusPercent(), CurBuildingType, m_BonusIsActive, CurLevel);
            }
            else
            {
                IslandWindowsManager.Instance.MessageStringController.ShowString(StringShow.StringsType.GuildBonusReqGuild, string.Empty, WindowsManager.Instance.InstantiateRoot);
            }
        }

        /// <summary>
        /// Floating button action: the same as ContributeHandler, but it also moves selection here.
        /// Any previously selected building is unselected, and SelectBuilding then fades this
        /// button out via ShowButton(false).
        /// </summary>
        void ButtonContributeHandler(object sender)
        {
            if (GameSettings.Instance.Player.IsInGuild)
            {
                IslandBonusContribute contributeWindow = IslandWindowsManager.Instance.ShowGuildBonusContributeWindow() as IslandBonusContribute;
                contributeWindow.Init(GetCurrentLevelID(), GetBonusID(), GetCurrentBonusPercent(), CurBuildingType, m_BonusIsActive, CurLevel);

                if (IslandManager.Instance.SelectedBuilding != null)
                {
                    IslandManager.Instance.SelectedBuilding.UnselectBuilding();
                }

                SelectBuilding();
            }
            else
            {
                IslandWindowsManager.Instance.MessageStringController.ShowString(StringShow.StringsType.GuildBonusReqGuild, string.Empty, WindowsManager.Instance.InstantiateRoot);
            }
        }

        /// <summary>
        /// Compares against GetBonusID() with its default level. On a match it plays the button's
        /// "Panel Disappear" clip, runs ActivateBonus and returns true. Any other ID returns false
        /// and leaves the building untouched.
        /// </summary>
        public bool ActivateBonus(int bonusID)
        {
			if (bonusID == GetBonusID())
            {
                if (m_CollectResourceButton != null)
                {
                    m_CollectResourceButton.GetComponent<Animation>().Play("Panel Disappear");
                  
                }
				 ActivateBonus();
                return true;
             }
                 
            return false;
        }
        /// <summary>
        /// During an upgrade only the bonus effect instance is spawned, without the clip or
        /// ActiveEffect objects. In both branches the flag is set and timer_OnTotalTimeElapsed is
        /// subscribed so the bonus ends when its time runs out.
        /// </summary>
        public void ActivateBonus()
        {
             Debug.LogWarning("ACTIVE FOR " + CurBuildingType);

            if (BuildingIsUpgrading)
            {
                BonusEffActivator();
            }
            else
            {
                Anim.Play("Active");
                BonusEffActivator();
                EffectParticalActivator();
            }

            m_BonusIsActive = true;
            GuildBonusesData.SubsribeForTimerElaspsedEvent(GetBonusID(), timer_OnTotalTimeElapsed);
        
        }

        /// <summary>
        /// Returns to the "Idel" clip, turns the effects off and clears the flag. It does not bring
        /// back the contribute button.
        /// </summary>
        public void DeactivateBonus() 
        {
            Debug.LogWarning("DEACTIVE FOR " + CurBuildingType);
            Anim.Play("Idel");
            StopBonusesEffect();
            m_BonusIsActive = false;
        }

        /// <summary>
        /// Needs a prefab and no existing instance, so repeated activation keeps a single copy.
        /// Parenting it to Anim's transform makes it follow the model.
        /// </summary>
        void BonusEffActivator()
        {
            if (BonusActiveEff != null && m_BonusActiveEff == null)
            {
                m_BonusActiveEff = Instantiate(BonusActiveEff, Anim.transform.transform.position, Quaternion.identity) as GameObject;
                m_BonusActiveEff.transform.parent = Anim.transform;
            }
        }

        void EffectParticalActivator()
        {
            // Null entries are skipped and already active objects are left alone.
            for (int i = 0; i != ActiveEffect.Length; i++)
            {
                if (ActiveEffect[i] != null && !ActiveEffect[i].activeSelf)
                {
                    ActiveEffect[i].SetActive(true);
                }
            }
        }

        void StopBonusesEffect()
        {
            for (int i = 0; i != ActiveEffect.Length; i++)
            {
                // Unlike EffectParticalActivator, this reads each entry without a null check.
                if (ActiveEffect[i].activeSelf)
                {
                    ActiveEffect[i].SetActive(false);
                }
            }

            if (m_BonusActiveEff != null)
                Destroy(m_BonusActiveEff);
                
        }

        void CreateButton()
        {            
            // Keeps at most one button per building. No button is made when
            // GuildBonusesData.LocalCanContribute is false for this bonus ID.
            if (m_CollectResourceButton != null) return;

            // Если локально контрибьют нельзя - то и кнопку не создаем
            if (!GuildBonusesData.LocalCanContribute(GetBonusID())) return;

            m_CollectResourceButton = Instantiate(IslandManager.Instance.GuildBonus) as ResourceStructurePopUpMenu;

            // Placed under LabelParent at the model's x and z with DeltaPosition as height, at
            // unit scale. Its y rotation is zeroed while local x and z rotation are kept.
            m_CollectResourceButton.transform.parent = LabelParent.transform;
            Vector3 point = m_modelPosition;

            m_CollectResourceButton.transform.localPosition = new Vector3(point.x, DeltaPosition, point.z);
            m_CollectResourceButton.transform.localScale = new Vector3(1f, 1f, 1f);
            m_CollectResourceButton.transform.localRotation = Quaternion.Euler(
                m_CollectResourceButton.transform.localEulerAngles.x,
                0, m_CollectResourceButton.transform.localEulerAngles.z);

            m_CollectResourceButton.AddHandler(ButtonContributeHandler);
            UpdateUI();
        }

        /// <summary>
        /// Fades in or out over 0.1 seconds. Nothing happens if local contribution is not allowed,
        /// a bonus record is active, the building is still constructing, or no button exists.
        /// </summary>
        void ShowButton(bool show)
        {
            // Если локально контрибьют нельзя - то и кнопку не показываем
            if (!GuildBonusesData.LocalCanContribute(GetBonusID())) return;
            if (GuildBonusesData.GetAciveBonus(GetBonusID()) != null) return;

            if (m_buildingIsConstructing) return;

            if (m_CollectResourceButton != null)
            {
                if (!show)
                {
                    m_CollectResourceButton.GetComponent<Animation>().CrossFade("Panel Disappear", 0.1f);
                }
                else
                {
                    m_CollectResourceButton.GetComponent<Animation>().CrossFade("Panel Appear", 0.1f);
                }
            }
        }

        /// <summary>
        /// Fades out over 0.1 seconds with no guard other than the button existing.
        /// </summary>
        public void HideButton()
        {
            if (m_CollectResourceButton != null)
            {
                m_CollectResourceButton.GetComponent<Animation>().CrossFade("Panel Disappear", 0.1f);
            }
        }

        /// <summary>
        /// Removes the same bonus ID and handler pair that ActivateBonus subscribes, so a disabled
        /// building gets no elapsed callbacks. It runs whether or not ActivateBonus ever ran.
        /// </summary>
        void OnDisable()
        {
            GuildBonusesData.UnsribeFromTimerElaspsedEvent(GetBonusID(), timer_OnTotalTimeElapsed);
        }

        /// <summary>
        /// Timer elapsed callback: ends the bonus visuals and clears the active flag.
        /// </summary>
        void timer_OnTotalTimeElapsed(Timer sender)
        {
            DeactivateBonus();
        }
    }
}
