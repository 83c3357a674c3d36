/*
 * Popup variant that also shows the league the player reached, with a title, a localized league
 * name plus a division marker, and a matching sprite; the division is reduced by one before
 * Utils.GetUnitSeries formats it.
 */
using UnityEngine;
using melritec.unity;

public class LevelUpLeagues : LevelUp
{
    public UILabel LeagueTitle;
    public UILabel LeagueLabel;
    public UISprite LeagueSprite;

    public override void LoadLevelUpLeagueData(int playerLeague, int playerDivision)
    {
        LeagueTitle.text = LocalizationManager.GetText("LeagueReachedLevelUp");
        LeagueLabel.text = string.Format("{0} {1}", LocalizationManager.GetText("League" + playerLeague), Utils.GetUnitSeries(playerDivision - 1));
        LeagueSprite.spriteName = "League" + playerLeague;

        LeagueSprite.MakePixelPerfect();
    }
}
