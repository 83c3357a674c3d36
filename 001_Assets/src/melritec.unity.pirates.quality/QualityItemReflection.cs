/*
 * Reuses the base Start checks but turns the MirrorReflection component on when the current level
 * matches, instead of deactivating the object.
 */
using UnityEngine;

namespace melritec.unity.pirates.quality
{ 
public class QualityItemReflection : QualityItem
{
    protected override void SetQuality()
    {
        if(VisibleQualityLevel == QualityManager.Instance.CurQualityLevel)
        {
            this.GetComponent<MirrorReflection>().enableMirrorReflection = true;
        }
    }

    /// <summary>
    /// The overridden range checks return true inside the pair, so reflection is enabled only
    /// within it.
    /// </summary>
    protected override void SetQuality(bool state)
    {
        if (VisibleQualityLevel == QualityLevels.MiddleAndHightQuality ? IsInMiddleAndHight() : IsInLowAndMiddle())
        {
            this.GetComponent<MirrorReflection>().enableMirrorReflection = true;
        }
    }

    /// <summary>
    /// True at LowQuality or MiddleQuality.
    /// </summary>
    protected override bool IsInLowAndMiddle()
    {
        return QualityManager.Instance.CurQualityLevel == QualityLevels.LowQuality ||
            QualityManager.Instance.CurQualityLevel == QualityLevels.MiddleQuality;
    }

    /// <summary>
    /// True at MiddleQuality or HightQuality.
    /// </summary>
    protected override bool IsInMiddleAndHight()
    {
        return QualityManager.Instance.CurQualityLevel == QualityLevels.MiddleQuality ||
            QualityManager.Instance.CurQualityLevel == QualityLevels.HightQuality;
    }
}
}
