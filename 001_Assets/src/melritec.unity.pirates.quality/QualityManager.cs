/*
 * Holds one app-wide quality level that survives scene loads, read from PlayerPrefs under
 * "QualityLevel" in Awake and written back after each raise or lower.
 */
using UnityEngine;

namespace melritec.unity.pirates.quality {
public class QualityManager : MonoBehaviour
{
    public static QualityManager Instance;

    private QualityLevels m_CurQualityLevel;

    public QualityLevels CurQualityLevel
    {
        get
        {
            return m_CurQualityLevel;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // A newer instance replaces the old one, so Instance points at the latest awakened
        // manager.
        if(Instance != null) { Destroy(Instance); }
        Instance = this;
        DontDestroyOnLoad(this);
        LoadQualityState();
    }

    public void AddQualityLevel()
    {
        int temp_v = (int)m_CurQualityLevel;
        temp_v += 1;
        // Raising stops at 2, so a call at 2 saves 2 again.
        if(temp_v > 2)
        {
            temp_v = 2;
        }
        m_CurQualityLevel = (QualityLevels)temp_v;
        SaveQualityState();
    }

    public void RemoveQualityLevel()
    {
        int temp_v = (int)m_CurQualityLevel;
        temp_v -= 1;
        // Lowering stops at -1: from 0 the value becomes -1 and stays there on further calls.
        if(temp_v < -1)
        {
            temp_v = -1;
        }
        m_CurQualityLevel = (QualityLevels)temp_v;
        SaveQualityState();
    }

    private void LoadQualityState()
    {
        m_CurQualityLevel = (QualityLevels)PlayerPrefs.GetInt("QualityLevel", 1);
    }

    private void SaveQualityState()
    {
        PlayerPrefs.SetInt("QualityLevel", (int)m_CurQualityLevel);
    }
}
}
