using System;
using melritec.unity.pirates.island;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.ui.island.playerCharacter
{
    // The hero home window: equipment and active skills of the player's hero.
    public class UIPlayerChatacter : DropDownWindow
    {
        [Serializable]
        public class EquipementTab
        {
            public UIItemsController ItemsController;
        }

        public static UIPlayerChatacter Instance;

        public EquipementTab TabEquipement;
        public UISkillsController SkillsController;

        public event Action OnItemEquiped;

        public override void Show()
        {
            TabEquipement.ItemsController.Init(GameSettings.Instance.Player, HeroHome.Instance);
            TabEquipement.ItemsController.OnItemEquiped += ItemEquipedHandler;
            SkillsController.Init(GameSettings.Instance.Player, HeroHome.Instance);
            base.Show();
            Instance = this;
        }

        public override void DisableWindow()
        {
            Instance = null;
            base.DisableWindow();
        }

        private void ItemEquipedHandler()
        {
            if (OnItemEquiped != null)
            {
                OnItemEquiped();
            }
        }
    }
}
