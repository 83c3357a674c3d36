/*
 * Deactivates its GameObject in Start when the current quality level falls outside the level or
 * level pair set on it. Single levels are matched exactly, and each pair hides only at the one
 * level it excludes.
 */
using UnityEngine;

namespace melritec.unity.pirates.quality {
public class QualityItem : MonoBehaviour
{
    public QualityLevels VisibleQualityLevel;
    public bool IsWaterRefletion = false;

    // Use this for initialization
    void Start()
    {
        // Enum values up to 2 are treated as single levels and compared for exact equality.
        if((int)VisibleQualityLevel <= 2)
        {
            SetQuality();
        }else if(VisibleQualityLevel == QualityLevels.LowAndMiddleQuality)
        {
            SetQuality(true);
        }else if(VisibleQualityLevel == QualityLevels.MiddleAndHightQuality)
        {
            SetQuality(true);
        }
    }

    protected virtual void SetQuality()
    {
        if (VisibleQualityLevel != QualityManager.Instance.CurQualityLevel)
        {
            this.gameObject.SetActive(false);
        }
    }

    

    protected virtual void SetQuality(bool state)
    {
        // A MiddleAndHight item hides at LowQuality, and a LowAndMiddle item hides at
        // HightQuality.
        if (VisibleQualityLevel == QualityLevels.MiddleAndHightQuality ? IsInMiddleAndHight() : IsInLowAndMiddle())
        {
            this.gameObject.SetActive(false);
        }
    }

    protected virtual bool IsInLowAndMiddle()
    {
        return QualityManager.Instance.CurQualityLevel == QualityLevels.HightQuality;
    }

    protected virtual bool IsInMiddleAndHight()
    {
        return QualityManager.Instance.CurQualityLevel == QualityLevels.LowQuality;
    }
}
}
