/*
 * Applies one quality level to scene rendering. On Start, it reads the current level from
 * QualityManager, and SetQuality then does two things: it switches one keyword pair on each of
 * three material groups, and it caps maximumLOD on the listed shaders. ToggleKeyword keeps the
 * wanted half of each _ON/_OFF pair in a material's keyword list and drops the other half.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.quality
{
    public class SceneMaterialsQualityManager : MonoBehaviour
    {
        public Material[]   sceneMaterials          = new Material[0];
        public Material[]   buildingsMaterials      = new Material[0];
        public Material[]   terrainMaterials        = new Material[0];
        public Shader[]     sceneShaders            = new Shader[0];
            
        private void Start()
        {
            SetQuality(QualityManager.Instance.CurQualityLevel);
        }

        public void SetQuality(QualityLevels level)
        {
            // LowQuality raises this to 100; MiddleQuality and LowAndMiddleQuality get 150;
            // HightQuality and MiddleAndHightQuality get 200. Any other level keeps 50.
            var maxLOD = 50;
            
            if(level == QualityLevels.LowQuality)
            {
                maxLOD = 100;
            }
            if(level == QualityLevels.MiddleQuality || level == QualityLevels.LowAndMiddleQuality)
            {
                maxLOD = 150;
            }
            else if(level == QualityLevels.HightQuality || level == QualityLevels.MiddleAndHightQuality)
            {
                maxLOD = 200;
            }
            
            foreach (var material in sceneMaterials)
            {
                ToggleKeyword(material, "ANIM", level != QualityLevels.LowQuality);
            }

            foreach (var material in buildingsMaterials)
            {
                ToggleKeyword(material, "GLOW", level != QualityLevels.LowQuality);
            }

            foreach (var material in terrainMaterials)
            {
                // Clouds stay on only for exactly HightQuality, so MiddleAndHightQuality turns
                // them off.
                ToggleKeyword(material, "CLOUDS", level == QualityLevels.HightQuality);
            }

            foreach (var shader in sceneShaders)
            {
                shader.maximumLOD = maxLOD;
            }
        }
        
        /// <summary>
        /// Example: keyword "GLOW" with enable false removes GLOW_ON and adds GLOW_OFF if absent.
        /// The Contains check keeps repeated calls from piling up duplicates, and Remove drops only
        /// the first match.
        /// </summary>
        private static void ToggleKeyword(Material m, string keyword, bool enable)
        {
            string disabledKeyWord = keyword + (enable ? "_OFF" : "_ON");
            string enabledKeyWord = keyword + (enable ? "_ON" : "_OFF");

            List<string> keys = new List<string>(m.shaderKeywords);

            if (keys.Contains(disabledKeyWord))
            {
                keys.Remove(disabledKeyWord);
            }
            
            if (!keys.Contains(enabledKeyWord))
            {
                keys.Add(enabledKeyWord);
            }
            // The material takes a fresh array, so the edit has no effect until this assignment.
            m.shaderKeywords = keys.ToArray();
        }
    }
}
