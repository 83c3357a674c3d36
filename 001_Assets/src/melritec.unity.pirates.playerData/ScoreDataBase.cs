/*
 * Empty base type for ScoreDataGuild and ScoreDataPlayer; it declares no members.
 */
namespace melritec.unity.pirates.playerData
{
    public class ScoreDataBase
    {
    }
}
