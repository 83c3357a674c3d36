/*
 * Drop-down window for the player's guild. On Start it becomes the static Instance, sets the
 * localized title, wires the close button and asks GuildTopPlayersController to fill the list. The
 * window is shown only once the fill callback fires.
 */
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using UnityEngine;
using melritec.unity.pirates.windows;


namespace melritec.unity.pirates.island
{
public class PlayerGuildInfoManager : DropDownWindow
{
    #region Public Properties...
    public static PlayerGuildInfoManager Instance;
    public GuildTopPlayersController GuildController;

    public UIButtonClick CloseButton;

    public TMPro.TextMeshPro Title;
    #endregion

    #region Public Methods...
    private void Start()
    {
        Instance = this;

        Title.text = LocalizationManager.GetText("GuildCrFTitle");
        CloseButton.AddCallback(CloseButtonHandler);

        GuildController.Init(GameSettings.Instance.Player.PlayerGuild, null, GuildPlayersFilledHandler);
    }

    private void GuildPlayersFilledHandler()
    {
        Show();
    }

    /// <summary>
    /// Closing hides every island window, not just this one.
    /// </summary>
    private void CloseButtonHandler(object sender)
    {
        IslandWindowsManager.Instance.HideAllWindows();
    }
    #endregion
}
}
