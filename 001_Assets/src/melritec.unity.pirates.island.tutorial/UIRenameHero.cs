/*
 * Runs a dialog for renaming the player's hero. Init localizes the texts and lists the forbidden
 * characters in a hint label. Each text change recolors the input and filters it through
 * ChatManager.ShieldMessage. OK sends a rename request with the current avatar id, and the reply
 * updates the local character name, raises OnHeroRenamed and hides the dialog.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.tutorial;

namespace melritec.unity.pirates.island.tutorial
{
    public class UIRenameHero : BaseUIInput
    {
        public UILabel DeprecatedSymbolsLabel;
        public UIInput InputController;
        
        public delegate void HeroRenamedHandler(string heroName);
        public event HeroRenamedHandler OnHeroRenamed;
        
        public override void Init()
        {
            Title.text = LocalizationManager.GetText("ChangeNameTitle");
            OKText.text = LocalizationManager.GetText("ChangeNameConfirm");
            
            string symbols = string.Empty;
            short counter = 0;
            // Every symbol is quoted and gets a comma unless it is the last one, so three symbols
            // a, b, c give " 'a', 'b', 'c'".
            foreach (var i in ChatManager.DEPRECATED_INPUT_SYMBOLS)
            {
                symbols += " '" + i + "'";
                counter++;

                if (counter < ChatManager.DEPRECATED_INPUT_SYMBOLS.Length)
                {
                    symbols += ',';
                }
            }
            
            DeprecatedSymbolsLabel.text = LocalizationManager.GetText("DeprecatedSymbolsTitle") + symbols + ".";

            base.Init();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void OkHandler(object sender)
        {
            // Empty text and the literal "Default" send nothing and leave the dialog open.
            if (!InputLabel.text.Equals(string.Empty) && !InputLabel.text.Equals("Default"))
            {
                OK.ResetEvents();
                GameSettings.Instance.Player.RequestRenameHero(
                    RenameHeroReceived,
                    InputLabel.text,
                    GameSettings.Instance.Player.PlayerCharacter.avatarID
                );
            }
        }

        public override void OnTextChange()
        {
            if (InputLabel.text.Equals("Default"))
            {
                InputLabel.color = Color.red;
            }
            else
            {
                InputLabel.color = Color.black;
            }

            // The filtered text is written back to the input, replacing what was typed.
            InputController.value = ChatManager.ShieldMessage(InputLabel.text);
        }

        protected virtual void RenameHeroReceived(SFSObject data)
        {
            if (data.ContainsKey("heroName"))
            {
                var name = data.GetUtfString("heroName");

                GameSettings.Instance.Player.PlayerCharacter.characterName = name;

                if (OnHeroRenamed != null)
                {
                    OnHeroRenamed(name);
                }
            }

            // The dialog hides even when the reply has no heroName, and then the local name stays
            // unchanged.
            Hide();
        }
    }
}
