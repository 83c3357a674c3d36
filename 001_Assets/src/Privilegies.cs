/// <summary>
/// Holds one integer privilege constant, CHAT_BANNED, set to 1.
/// </summary>
public class PrivilegeManager
{
    public const int CHAT_BANNED = 1;
}
