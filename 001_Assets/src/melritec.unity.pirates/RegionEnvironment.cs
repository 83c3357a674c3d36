/*
 * Swaps the water and sky materials for a region. The enum's numeric value indexes RegionsWaters
 * and ReginosSky, so both arrays need one entry per region, in enum order.
 */
using UnityEngine;

namespace melritec.unity.pirates {
  public class RegionEnvironment : MonoBehaviour {
      public static RegionEnvironment Instance;

      public Material[] RegionsWaters;
      public Material[] ReginosSky;
      public MirrorReflection MirrorRefObj;
      public MeshRenderer WaterRendererObj;
      public MeshRenderer SkyRendererObj;
      
      void Awake() {
          Instance = this;
      }

      public void SetRegion(RegionTypes region) {
          MirrorRefObj.oceanMaterial = RegionsWaters[(int)region];
          WaterRendererObj.sharedMaterial = RegionsWaters[(int)region];
          SkyRendererObj.sharedMaterial = ReginosSky[(int)region];
      }
  }
}
