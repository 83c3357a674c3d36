/*
 * Builds news entries from server data and remembers which news IDs the player has already seen,
 * as one '|'-separated string in PlayerPrefs. UpdateReadNewsState compares the stored IDs with the
 * player's current news list. It marks matches as read and sets a static flag when an entry has no
 * match or nothing was stored yet. SaveIDs writes every current ID back and clears the flag, but
 * only writes while that flag is set, so it depends on an earlier UpdateReadNewsState.
 */
using melritec.unity.pirates;
using Sfs2X.Entities.Data;
using System;
using System.Text;
using UnityEngine;

public class NewData
{
    public readonly int NewsID;
    public readonly string Text;
    public readonly string Title;
    public readonly string Type;
    public readonly string IconName;
    public readonly string URL;
    public bool IsRead;
    private const string m_READ_NEWS_KEY = "rnews";
    private const char m_SEPARATOR = '|';

    public NewData(SFSObject data)
    {
        // The text field holds the body and an optional URL, joined by the separator: "A|B" gives
        // Text "A" and URL "B", "A" alone gives an empty URL, and any third segment is ignored.
        string dataText = data.GetUtfString("text");
        string[] dataTextExtra = dataText.Split(m_SEPARATOR);
        NewsID = data.GetInt("news_id");
        Text = dataTextExtra[0];
        Title = data.GetUtfString("title");
        Type = data.GetUtfString("type");
        IconName = data.GetUtfString("icon_name");
        URL = dataTextExtra.Length > 1 ? dataTextExtra[1] : string.Empty;
    }

    public static bool HasUnreadNews
    {
        get
        {
            return m_LastUpdateDetectedNewEntry;
        }
    }

    /// <summary>
    /// Only UpdateReadNewsState sets this and only SaveIDs clears it, so once set it stays true
    /// across further updates until a save happens.
    /// </summary>
    private static bool m_LastUpdateDetectedNewEntry = false;
    public static void UpdateReadNewsState()
    {
        if (GameSettings.Instance.Player.PlayerNews == null)
        {
            return;
        }

        int[] readIndexNewsArray = null;
        string readNewsString = PlayerPrefs.GetString(m_READ_NEWS_KEY, string.Empty);
        // An empty stored string means no IDs were ever saved, so the whole list counts as new.
        if (!readNewsString.Equals(string.Empty))
        {
            string[] ids = readNewsString.Split(m_SEPARATOR);
            readIndexNewsArray = new int[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                int intNewsID = -1;
                // On a failed parse int.TryParse writes 0 into the out value, so an unreadable
                // segment is stored as ID 0, not -1.
                int.TryParse(ids[i], out intNewsID);
                readIndexNewsArray[i] = intNewsID;
            }
        }
        else
        {
            m_LastUpdateDetectedNewEntry = true;
        }

        if (readIndexNewsArray != null)
        {
            // Each news item matching any stored ID is marked read; an item with no match raises
            // the flag. Unmatched items keep whatever IsRead value they already had.
            for (int i = 0; i < GameSettings.Instance.Player.PlayerNews.Count; i++)
            {
                bool increaseCounter = true;
                for (int j = 0; j < readIndexNewsArray.Length; j++)
                {
                    if (GameSettings.Instance.Player.PlayerNews[i].NewsID == readIndexNewsArray[j])
                    {
                        GameSettings.Instance.Player.PlayerNews[i].IsRead = true;
                        increaseCounter = false;
                    }
                }

                if (increaseCounter)
                {
                    m_LastUpdateDetectedNewEntry = true;
                }
            }
        }
    }

    public static void SaveIDs()
    {
        if (!m_LastUpdateDetectedNewEntry)
        {
            return;
        }

        // The flag is cleared before the empty-list check, so an empty news list still uses it up
        // without writing anything.
        m_LastUpdateDetectedNewEntry = false;

        if (GameSettings.Instance.Player.PlayerNews == null || GameSettings.Instance.Player.PlayerNews.Count == 0)
        {
            return;
        }

        // The capacity is only an initial size; the builder grows as needed.
        StringBuilder newsIDs = new StringBuilder(GameSettings.Instance.Player.PlayerNews.Count * 2);// create string builder with capacity x2
        // The loop stops before the last item so separators fall only between IDs: IDs 4, 7, 9
        // give "4|7|9". The stored string is replaced as a whole, so IDs no longer in the list are
        // dropped.
        for (int i = 0; i < GameSettings.Instance.Player.PlayerNews.Count - 1; i++)
        {
            newsIDs.Append(GameSettings.Instance.Player.PlayerNews[i].NewsID);
            newsIDs.Append(m_SEPARATOR);
        }


        newsIDs.Append(GameSettings.Instance.Player.PlayerNews[GameSettings.Instance.Player.PlayerNews.Count - 1].NewsID);

        PlayerPrefs.SetString(m_READ_NEWS_KEY, newsIDs.ToString());
    }
}
