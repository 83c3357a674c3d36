/*
 * Builds a 3D preview of an island structure inside a UI window. Create3DIcon clones the first
 * child of the prefab for a structure type and level, strips its colliders and particles, puts it
 * on layer 12, scales it into a 400 by 400 area under icon3dHelper and centres it. A coroutine
 * started on GameSettings.Instance then waits for the background sprite's draw call and places the
 * model's materials one render queue step above it. Those materials stay in m_TempMaterials until
 * Cleanup destroys them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


//======================================================================

namespace melritec.unity.pirates.island
{

    public class Icon3DMaker
    {

        /// <summary>
        /// Material copies from the latest CorrectRenderCue run; each run replaces the whole array.
        /// </summary>
        private static Material[] m_TempMaterials;

        /// <summary>
        /// Returns the prefab that was looked up, not the clone placed under icon3dHelper.
        /// </summary>
        public static IslandBuilding Create3DIcon(Transform icon3dHelper, UISprite pergament, int buildingType, int buildingLevel)
        {

            IslandBuilding structurePrefab = PrefabsLibrary.Instance.GetIslandStructure((StructureTypes)buildingType, buildingLevel);

            Quaternion correctRotation = structurePrefab.transform.GetChild(0).localRotation;
            GameObject icon3D = (GameObject)UnityEngine.Object.Instantiate(structurePrefab.transform.GetChild(0).gameObject); //istantiate take childs id=0 for making icons

            foreach (Collider collider in icon3D.GetComponentsInChildren<Collider>())
            {
                UnityEngine.Object.Destroy(collider);
            }

            foreach (Transform trans in icon3D.GetComponentsInChildren<Transform>())
            { //Reset layers to ShopIcon3D
                trans.gameObject.layer = 12;
            }

            foreach (ParticleSystem sys in icon3D.GetComponentsInChildren<ParticleSystem>())
            { //Disable all partisystems
                sys.gameObject.SetActive(false);
            }

            // Resetting the helper to x,y 0 and unit scale makes the later measurements relative
            // to a known origin.
            icon3dHelper.localPosition = new Vector3(0,0,-120);
            icon3dHelper.localScale = Vector3.one;
            icon3D.transform.parent = icon3dHelper;
            icon3D.transform.localPosition = Vector3.zero;
            icon3D.transform.localRotation = correctRotation;


            icon3D.transform.localScale = Vector3.one;


            // The render queue fix runs later, once the background sprite has a draw call, so it
            // may finish after this method returns.
            GameSettings.Instance.StartCoroutine(CorrectRenderCue(icon3D, pergament));


            Bounds bounds = CalculateVolume(icon3D, false);

            // The bounds size is converted into the helper parent's space, so the numbers compare
            // with the 400 unit target.
            Vector3 bettermentSize = icon3dHelper.parent.InverseTransformVector(bounds.size);

            float maxSize = Mathf.Max(bettermentSize.x, bettermentSize.y); //Calculate maximum of dimension aka visible size
            maxSize = Mathf.Min(300, maxSize);
            // The factor is never below 400 / 300: a 200-unit model scales by 2, and a 600-unit
            // model is capped to 300 and scales by about 1.333.
            maxSize = 400 / maxSize;

            icon3dHelper.localScale = icon3dHelper.localScale * maxSize;



            // This second pass runs after scaling and skips shadow, underlay, smoke and flag
            // renderers, so the centring uses only the main model.
            bounds = CalculateVolume(icon3D, true);

            Vector3 minSize = icon3dHelper.parent.InverseTransformPoint(bounds.min);
            Vector3 maxSize2 = icon3dHelper.parent.InverseTransformPoint(bounds.max);

            minSize = new Vector3(-200, -200, 0) - minSize;
            maxSize2 = new Vector3(200, 200, 0) - maxSize2;
            minSize.z = -120;
            maxSize2.z = -120;

            // The sum halves to minus the bounds centre in x and y, with z kept at -120. Because
            // the helper sat at x,y 0 when measured, this moves the model's centre onto the area's
            // centre.
            icon3dHelper.transform.localPosition = (maxSize2 + minSize) / 2;

            return structurePrefab;
        }

        public static void Cleanup()
        {
            if (m_TempMaterials != null)
            {
                foreach (var mat in m_TempMaterials)
                {
                    if (mat != null)
                    {
                        UnityEngine.Object.Destroy(mat);
                    }
                }
                // Entries are nulled so a second Cleanup call finds nothing left to destroy.
                Array.Clear(m_TempMaterials, 0, m_TempMaterials.Length);
            }
        }


        private static Bounds CalculateVolume(GameObject source, bool ignoreShadow = false)
        {

            // Starting from the root position with zero size means the pivot is always inside the
            // result, even if no renderer sits there.
            Bounds bounds = new Bounds(source.transform.position, Vector3.zero);

            Renderer[] rends = source.GetComponentsInChildren<Renderer>();
        
            foreach (Renderer rend in rends)
            {
                if (ignoreShadow && (rend.gameObject.name.Contains("shadow") || rend.gameObject.name.Contains("underlay")
                || rend.gameObject.name.Contains("smoke") || rend.gameObject.name.Contains("flag")))
                {
                    continue;
                }

                bounds.Encapsulate(rend.bounds);
            }

   
            return bounds;
        }

        //make icon same render queue as graphic item, set material shader "Sprite" to shader "Sprite Shop"

        private static IEnumerator CorrectRenderCue(GameObject icon3D, UISprite BuildingIconPergament)
        {
            // The background's render queue is only known once NGUI has assigned a draw call to
            // the sprite.
            while (BuildingIconPergament.drawCall == null)
            {
                yield return null; //Wait one frame
            }

            var bgRenderQueue = BuildingIconPergament.drawCall.renderQueue;//Get bg render queue
            Renderer[] renderers = icon3D.transform.GetComponentsInChildren<Renderer>();
            var mats = new List<Material>();

            foreach (Renderer rend in renderers)
            {
                //Rend material shader -> shopVersion + renderQueue fix
                Material mat = rend.material;
                string shopVersion = mat.shader.name + " (Shop)";
                // Swaps to the shader of the same name with a " (Shop)" suffix only when such a
                // shader exists; otherwise the shader is kept.
                if (Shader.Find(shopVersion) != null)
                {
                    mat.shader = Shader.Find(shopVersion);
                }

                // Net effect: the queue becomes the background queue plus one. With a background
                // at 3000, every material ends at 3001, so the model draws right after the
                // parchment.
                mat.renderQueue += bgRenderQueue - mat.renderQueue + 1;
                mats.Add(mat);
            }
            m_TempMaterials = mats.ToArray();
        }

    }// class
}// namespace
