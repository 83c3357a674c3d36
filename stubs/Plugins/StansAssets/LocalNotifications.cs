// Stand-in for Stan's Assets Android Native LocalNotificationTemplate: a scheduled notification's id and tag.
public class LocalNotificationTemplate
{
    public int id;
    public string tag;
}
