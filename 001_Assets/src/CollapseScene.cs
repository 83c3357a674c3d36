/*
 * Groups the scene's meshes by shared material and merges each large group into one combined mesh,
 * hiding the source renderers to cut draw calls. Start waits collapseTimeout seconds, then merges
 * static geometry once and makes a first pass over the movable set: island buildings in the player
 * scene, or Building-tagged battle structures in the enemy scene. Each frame the chosen update
 * handler watches selection, destruction or bomb visibility and sets isDirty. On the next frame
 * the movable batches are emptied, their sources re-enabled and everything regrouped. Static
 * merges are made once and never undone.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.island;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.BattleObjects.Structures;

public class CollapseScene : MonoBehaviour
{
    /// <summary>
    /// A material group is merged only when it holds more than this many meshes; smaller groups
    /// keep their own renderers.
    /// </summary>
    public int drawCallThreshold = 10;
    /// <summary>
    /// Chooses the enemy-island path (Building-tagged battle objects, destruction and bomb
    /// tracking) over the player-island path (IslandBuilding selection tracking).
    /// </summary>
    public bool enemyIslandScene;
    public Material selectionMaterial; //material to highlight part of the ship that can be hitted
    /// <summary>
    /// Seconds Start waits before the first collapse; Update does nothing until that collapse has
    /// finished.
    /// </summary>
    public float collapseTimeout = 5f;

    //collections
    Transform combinedParent; //parent for collapsed objects
    /// <summary>
    /// Meshes of buildings or structures that may change; refilled on every rebuild pass.
    /// </summary>
    List<MeshFilter> movableMeshes;
    List<MeshFilter> staticMeshes;
    /// <summary>
    /// Material-to-meshes grouping for the current pass only; cleared at the start of each movable
    /// pass.
    /// </summary>
    Dictionary<Material, List<MeshFilter>> batches;
    /// <summary>
    /// One combined GameObject per material used by movable meshes, created on first need and kept,
    /// so rebuilds only refill its mesh instead of making new objects.
    /// </summary>
    Dictionary<Material, GameObject> batchedMeshes;

    //scene logic
    bool combined; //scene is collapsed
    /// <summary>
    /// Set when a change is seen; the rebuild runs at the start of the next frame's handler, so a
    /// change costs one frame of delay and several changes in one frame cost a single rebuild.
    /// </summary>
    bool isDirty;   //scene is dirty
    /// <summary>
    /// Set at the end of Start to the player or enemy handler.
    /// </summary>
    UpdateHandler onUpdate;

    //tile scene
    IslandBuilding[] buildings;
    IslandBuilding selectedBuilding; //currently selected building

    //enemy scene
    List<BattleObject> structures;
    /// <summary>
    /// Structures already counted as destroyed, so each destruction triggers only one rebuild.
    /// </summary>
    List<BattleObject> destroyed;
    List<Bomb> bombs;
    /// <summary>
    /// Bombs seen visible on the last check; compared with each bomb's IsVisible to catch both
    /// appearing and hiding.
    /// </summary>
    List<Bomb> visibleBombs;

    delegate void UpdateHandler();

    /// <summary>
    /// combinedParent is a separate root object, not a child of this one, so it must be shown and
    /// hidden along with this component; before the first collapse there is nothing to toggle.
    /// </summary>
    void OnEnable()
    {
        if (combined && combinedParent != null)
            combinedParent.gameObject.SetActive(true);
    }

    void OnDisable()
    {
        if (combined && combinedParent != null)
            combinedParent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs as a coroutine: the collections are created at once, and the grouping happens only
    /// after the wait.
    /// </summary>
    IEnumerator Start()
    {
        combinedParent = new GameObject("CombinedParent").transform;

        movableMeshes = new List<MeshFilter>();
        staticMeshes = new List<MeshFilter>();
        batches = new Dictionary<Material, List<MeshFilter>>();
        batchedMeshes = new Dictionary<Material, GameObject>();

        yield return new WaitForSeconds(collapseTimeout);

        if (enemyIslandScene)
        {
            destroyed = new List<BattleObject>();

            structures = new List<BattleObject>();
            bombs = new List<Bomb>();
            visibleBombs = new List<Bomb>();

            // The structure and bomb lists are gathered only here, so only BattleObjects found now
            // are watched for destruction and visibility, though each rebuild searches the
            // Building tag again.
            GameObject[] structureObjects = GameObject.FindGameObjectsWithTag("Building");
            foreach (GameObject structureObject in structureObjects)
            {
                BattleObject battleObject = structureObject.GetComponentInChildren<BattleObject>();
                if (battleObject == null)
                    continue;
                structures.Add(battleObject);
                if (battleObject is Bomb)
                    bombs.Add(battleObject as Bomb);
            }
            CollapseOnStartEnemyScene();
            onUpdate = UpdateEnemyScene;
        }
        else
        {
            buildings = FindObjectsOfType<IslandBuilding>();
            CollapseOnStartPlayerScene();
            onUpdate = UpdatePlayerScene;
        }

        // Enables Update only after both the static merge and the first movable merge exist.
        combined = true;
    }

    void Update()
    {
        if (!combined)
            return;

        if (onUpdate != null)
            onUpdate();
    }

    void UpdatePlayerScene()
    {
        // Rebuild for a change seen on an earlier frame, then clear the flag before looking for
        // new changes.
        if (isDirty)
        {
            OnChangedPlayerScene();
            isDirty = false;
        }

        // Any change in which building reports SelectedOnIsland, including a first selection,
        // marks the scene dirty.
        bool isAnyBuildingSelected = false;
        for (int i = 0; i < buildings.Length; i++)
            if (buildings[i] != null && buildings[i].SelectedOnIsland)
            {
                isAnyBuildingSelected = true;
                if (buildings[i] != selectedBuilding)
                {
                    isDirty = true;
                    selectedBuilding = buildings[i];
                }
            }

        // Deselecting everything is also a change, so the building can rejoin the batches on the
        // next rebuild.
        if (!isAnyBuildingSelected && selectedBuilding != null)
        {
            isDirty = true;
            selectedBuilding = null;
        }
    }

    void UpdateEnemyScene()
    {
        if (isDirty)
        {
            OnChangedEnemyScene();
            isDirty = false;
        }

        // Only the first frame a structure reports IsDestroyed counts; destroyed ones drop out of
        // the movable set on the rebuild.
        for (int i = 0; i < structures.Count; i++)
        {
            if (structures[i].IsDestroyed() && !destroyed.Contains(structures[i]))
            {
                destroyed.Add(structures[i]);
                isDirty = true;
            }
        }

        // Dirty on both transitions: a bomb becoming visible and a bomb becoming hidden.
        for (int i = 0; i < bombs.Count; i++)
        {
            if (bombs[i].IsVisible)
            {
                if (!visibleBombs.Contains(bombs[i]))
                {
                    isDirty = true;
                    visibleBombs.Add(bombs[i]);
                }
            }
            else
            {
                if (visibleBombs.Contains(bombs[i]))
                {
                    isDirty = true;
                    visibleBombs.Remove(bombs[i]);
                }
            }
        }
    }

    /// <summary>
    /// Public so other code can force an immediate rebuild. The restore must come first because it
    /// re-enables the source renderers and empties the batch meshes that the collapse then refills.
    /// </summary>
    public void OnChangedPlayerScene()
    {
        RestoreBuildingsPlayerScene();
        CollapsePlayerScene();
    }

    void OnChangedEnemyScene()
    {
        RestoreBuildingsEnemyScene();
        CollapseEnemyScene();
    }

    /// <summary>
    /// Static here means any active mesh not under an IslandBuilding or Ship, not under an
    /// IslandPirateController, and not tagged Tile or EditorOnly; these are merged once.
    /// </summary>
    void CollapseOnStartPlayerScene()
    {
        ClearCollections();

        MeshFilter[] allMeshes = FindObjectsOfType<MeshFilter>();
        for (int i = 0; i < allMeshes.Length; i++)
            if (!IsMovablePart(allMeshes[i]) && !IsPiratePart(allMeshes[i]) && !IsTile(allMeshes[i]) && !IgnoreBatchFor(allMeshes[i]))
                staticMeshes.Add(allMeshes[i]);

        // The static merge must run before the movable pass, because both use the batches
        // dictionary and the movable pass clears it.
        CollapseStaticGeometry();
        CollapsePlayerScene();
    }

    /// <summary>
    /// Same as the player start, except that the exclusion is any mesh whose root hierarchy holds a
    /// BattleObject.
    /// </summary>
    void CollapseOnStartEnemyScene()
    {
        ClearCollections();

        MeshFilter[] allMeshes = FindObjectsOfType<MeshFilter>();
        for (int i = 0; i < allMeshes.Length; i++)
            if (!IsBattleObject(allMeshes[i]) && !IsTile(allMeshes[i]) && !IgnoreBatchFor(allMeshes[i]))
                staticMeshes.Add(allMeshes[i]);

        CollapseStaticGeometry();
        CollapseEnemyScene();
    }

    void CollapseStaticGeometry()
    {
        for (int i = 0; i < staticMeshes.Count; i++)
        {
            MeshRenderer renderer = staticMeshes[i].GetComponent<MeshRenderer>();
            // Meshes with disabled renderers are left out of the static groups.
            if (!renderer.enabled)
                continue;
            Material material = renderer.sharedMaterial;

            // A mesh with no material cannot be grouped; it is logged and keeps rendering on its
            // own.
            if (material != null)
            {
                if (batches.ContainsKey(material))
                    batches[material].Add(staticMeshes[i]);
                else
                    batches.Add(material, new List<MeshFilter> { staticMeshes[i] });
            }
            else Debug.LogError(string.Format("Material on {0} is null", staticMeshes[i].gameObject.name));
        }

        // Each static group becomes a new standalone object under combinedParent. It is not
        // tracked in batchedMeshes, so Restore never touches it.
        foreach (var item in batches)
            CombineToMesh(item.Key, item.Value);
    }

    void CollapsePlayerScene()
    {
        movableMeshes.Clear();
        batches.Clear();

        // The building list is searched again on each pass; selected buildings keep their own
        // renderers and stay separate from the merged mesh.
        buildings = FindObjectsOfType<IslandBuilding>();
        for (int i = 0; i < buildings.Length; i++)
            if (!buildings[i].Selected) // not collapsing if selected
                movableMeshes.AddRange(buildings[i].GetComponentsInChildren<MeshFilter>());

        for (int i = 0; i < movableMeshes.Count; i++)
        {
            MeshRenderer renderer = movableMeshes[i].GetComponent<MeshRenderer>();
            // A renderer already off at this point was hidden by something else, since Restore
            // re-enables every untagged one first. Tagging it EditorOnly keeps Restore from
            // turning it back on and keeps it out of every later batch, even if it is enabled
            // again.
            if (!renderer.enabled) // do not change mesh that are not enabled
            {
                renderer.gameObject.tag = "EditorOnly";
                continue;
            }
            if (renderer.tag == "EditorOnly") // do not copy editor stuff
                continue;
            Material material = renderer.sharedMaterial;

            if (batches.ContainsKey(material))
                batches[material].Add(movableMeshes[i]);
            else
                batches.Add(material, new List<MeshFilter> { movableMeshes[i] });
        }

        foreach (var item in batches)
        {
            // The batch object for a material is created once and reused on later passes.
            if (!batchedMeshes.ContainsKey(item.Key))
                batchedMeshes.Add(item.Key, CreateBatch(item.Key));
            CombineToBatch(batchedMeshes[item.Key], item.Value);
        }
    }

    /// <summary>
    /// Mirrors CollapsePlayerScene, taking the meshes of every Building-tagged object that has a
    /// BattleObject not yet destroyed.
    /// </summary>
    void CollapseEnemyScene()
    {
        movableMeshes.Clear();
        batches.Clear();

        GameObject[] structures = GameObject.FindGameObjectsWithTag("Building");
        for (int i = 0; i < structures.Length; i++)
        {
            BattleObject battleObject = structures[i].GetComponentInChildren<BattleObject>();
            if (battleObject != null && !battleObject.IsDestroyed())
                movableMeshes.AddRange(structures[i].GetComponentsInChildren<MeshFilter>());
        }

        for (int i = 0; i < movableMeshes.Count; i++)
        {
            MeshRenderer renderer = movableMeshes[i].GetComponent<MeshRenderer>();
            if (!renderer.enabled) // do not change mesh that are not enabled
            {
                renderer.gameObject.tag = "EditorOnly";
                continue;
            }
            if (renderer.tag == "EditorOnly") // do not copy editor stuff
                continue;
            Material material = renderer.sharedMaterial;

            if (batches.ContainsKey(material))
                batches[material].Add(movableMeshes[i]);
            else
                batches.Add(material, new List<MeshFilter> { movableMeshes[i] });
        }

        foreach (var item in batches)
        {
            if (!batchedMeshes.ContainsKey(item.Key))
                batchedMeshes.Add(item.Key, CreateBatch(item.Key));
            CombineToBatch(batchedMeshes[item.Key], item.Value);
        }
    }

    /// <summary>
    /// Undoes the last movable merge: every renderer turned off by CombineToBatch is enabled again,
    /// except EditorOnly ones, and each batch mesh is emptied while its object is kept.
    /// </summary>
    void RestoreBuildingsPlayerScene()
    {
        for (int i = 0; i < buildings.Length; i++)
        {
            if (buildings[i] != null)
            {
                Renderer[] renderers = buildings[i].GetComponentsInChildren<MeshRenderer>();
                foreach (Renderer renderer in renderers)
                    if (!renderer.enabled && renderer.tag != "EditorOnly")
                        renderer.enabled = true;
            }
        }

        // Batch objects whose material is not used in the next pass keep an empty mesh and so draw
        // nothing.
        GameObject[] objs = batchedMeshes.Values.ToArray();
        for (int i = 0; i < objs.Length; i++)
            objs[i].GetComponent<MeshFilter>().sharedMesh.Clear();
    }

    /// <summary>
    /// Same as the player restore, over whatever holds the Building tag now, so a destroyed
    /// structure's renderers are shown again and, being left out of the next collapse, draw on
    /// their own.
    /// </summary>
    void RestoreBuildingsEnemyScene()
    {
        GameObject[] structures = GameObject.FindGameObjectsWithTag("Building");
        for (int i = 0; i < structures.Length; i++)
        {
            Renderer[] renderers = structures[i].GetComponentsInChildren<MeshRenderer>();
            foreach (Renderer renderer in renderers)
                if (!renderer.enabled && renderer.tag != "EditorOnly")
                    renderer.enabled = true;
        }

        GameObject[] objs = batchedMeshes.Values.ToArray();
        for (int i = 0; i < objs.Length; i++)
            objs[i].GetComponent<MeshFilter>().sharedMesh.Clear();
    }

    /// <summary>
    /// Reuses the lists when present and creates them otherwise; batchedMeshes is not reset here.
    /// </summary>
    void ClearCollections()
    {
        if (staticMeshes != null)
            staticMeshes.Clear();
        else staticMeshes = new List<MeshFilter>();

        if (movableMeshes != null)
            movableMeshes.Clear();
        else movableMeshes = new List<MeshFilter>();

        if (batches != null)
            batches.Clear();
        else batches = new Dictionary<Material, List<MeshFilter>>();
    }

    /// <summary>
    /// Searches from the top-level ancestor down, so a mesh anywhere in a hierarchy containing a
    /// BattleObject counts, not only meshes beneath it.
    /// </summary>
    bool IsBattleObject(Component component)
    {
        return component.transform.root.GetComponentInChildren<BattleObject>() != null;
    }

    bool IsSelectablePart(Component component)
    {
        return component.GetComponent<ColorChanger>() != null;
    }

    /// <summary>
    /// True for meshes anywhere beneath an IslandBuilding or a Ship.
    /// </summary>
    bool IsMovablePart(Component component)
    {
        return component.GetComponentInParent<IslandBuilding>() != null ||
            component.GetComponentInParent<Ship>() != null;
    }

    bool IsTile(Component component)
    {
        return component.tag == "Tile";
    }

    bool IsPiratePart(Component component)
    {
        return component.GetComponentInParent<IslandPirateController>() != null;
    }

    bool IgnoreBatchFor(Component component)
    {
        return component.tag == "EditorOnly";
    }

    /// <summary>
    /// Merges one static material group into a new object. Vertices are baked into world space
    /// through each transform's localToWorldMatrix, and the object is created at the world origin
    /// and keeps that world placement when parented.
    /// </summary>
    void CombineToMesh(Material material, List<MeshFilter> filters)
    {
        // Example: with the default threshold of 10, a group of 10 meshes is skipped and stays as
        // 10 draw calls, while a group of 11 becomes one.
        if (material == null || filters == null || filters.Count <= drawCallThreshold)
            return;

        List<CombineInstance> combines = new List<CombineInstance>();
        for (int i = 0; i < filters.Count; i++)
        {
            if (filters[i].sharedMesh != null)
            {
                CombineInstance ci = new CombineInstance
                {
                    mesh = filters[i].sharedMesh,
                    transform = filters[i].transform.localToWorldMatrix
                };
                combines.Add(ci);
                Renderer renderer = filters[i].GetComponent<MeshRenderer>();
                // Only meshes actually copied into the batch are hidden; sources with no mesh keep
                // their renderer.
                renderer.enabled = false;
            }
        }

        GameObject batch = new GameObject(material.name);
        batch.layer = 13;
        MeshFilter mesh = batch.AddComponent<MeshFilter>();
        mesh.sharedMesh = new Mesh();
        // The second argument merges all parts into one submesh to match the single material, and
        // the third applies the transforms.
        mesh.sharedMesh.CombineMeshes(combines.ToArray(), true, true);
        Mesh sharedMesh = mesh.sharedMesh; //touch mesh
        mesh.sharedMesh.RecalculateBounds();
        Renderer r = batch.AddComponent<MeshRenderer>();
        r.sharedMaterial = material;
        batch.transform.parent = combinedParent;
    }

    /// <summary>
    /// Makes an empty batch object for one material; CombineToBatch fills its mesh later.
    /// </summary>
    GameObject CreateBatch(Material material)
    {
        GameObject batch = new GameObject(material.name);
        batch.layer = 13;
        MeshFilter mesh = batch.AddComponent<MeshFilter>();
        mesh.sharedMesh = new Mesh();
        Renderer r = batch.AddComponent<MeshRenderer>();
        r.sharedMaterial = material;
        batch.transform.parent = combinedParent;
        return batch;
    }

    /// <summary>
    /// Refills an existing batch mesh, because CombineMeshes replaces the mesh contents. A pass
    /// below the threshold leaves the mesh that Restore emptied, and the sources keep drawing
    /// themselves.
    /// </summary>
    void CombineToBatch(GameObject combined, List<MeshFilter> filters)
    {
        if (filters == null || filters.Count <= drawCallThreshold)
            return;

        List<CombineInstance> combines = new List<CombineInstance>();
        for (int i = 0; i < filters.Count; i++)
        {
            if (filters[i].sharedMesh != null)
            {
                CombineInstance ci = new CombineInstance
                {
                    mesh = filters[i].sharedMesh,
                    transform = filters[i].transform.localToWorldMatrix
                };
                combines.Add(ci);
                Renderer renderer = filters[i].GetComponent<MeshRenderer>();
                renderer.enabled = false;
            }
        }

        MeshFilter filter = combined.GetComponent<MeshFilter>();
        filter.sharedMesh.CombineMeshes(combines.ToArray(), true, true);
        Mesh sharedMesh = filter.sharedMesh; //touch mesh
        filter.sharedMesh.RecalculateBounds();
    }

    /// <summary>
    /// Builds a skinned variant: each source mesh adds a bone from GetBone and one weight per
    /// vertex, so the weight array matches the combined vertex count; bind poses are taken from
    /// each bone's worldToLocalMatrix.
    /// </summary>
    void CombineToSkinnedMesh(Material material, List<MeshFilter> filters)
    {
        if (material == null || filters == null || filters.Count <= drawCallThreshold)
            return;

        List<Transform> bones = new List<Transform>();
        List<BoneWeight> weights = new List<BoneWeight>();
        List<CombineInstance> combines = new List<CombineInstance>();

        for (int i = 0; i < filters.Count; i++)
        {
            if (filters[i].sharedMesh != null)
            {
                CombineInstance ci = new CombineInstance
                {
                    mesh = filters[i].sharedMesh,
                    transform = filters[i].transform.localToWorldMatrix
                };

                combines.Add(ci);
                bones.Add(GetBone(filters[i]));

                //creating weights
                BoneWeight weight = new BoneWeight
                {
                    boneIndex0 = bones.IndexOf(filters[i].transform),
                    weight0 = 1f
                };

                for (int j = 0; j < filters[i].sharedMesh.vertexCount; j++)
                {
                    weights.Add(weight);
                }

                MeshRenderer renderer = filters[i].GetComponent<MeshRenderer>();
                renderer.enabled = false;

                // Sources with a ColorChanger switch to selectionMaterial, which shows only if
                // they are drawn again.
                if (IsSelectablePart(renderer))
                    renderer.sharedMaterial = selectionMaterial;
            }
        }

        GameObject batch = new GameObject(material.name);
        batch.layer = 13;
        batch.transform.parent = combinedParent;

        List<Matrix4x4> bindPoses = new List<Matrix4x4>();

        for (int i = 0; i < bones.Count; i++)
        {
            bindPoses.Add(bones[i].worldToLocalMatrix);
        }

        SkinnedMeshRenderer skinned = batch.AddComponent<SkinnedMeshRenderer>();
        skinned.quality = SkinQuality.Bone1;
        skinned.sharedMesh = new Mesh();
        skinned.sharedMesh.CombineMeshes(combines.ToArray(), true, true);
        skinned.sharedMaterial = material;
        skinned.bones = bones.ToArray();
        Debug.Log(batch.name + " bones count: " + skinned.bones.Length);
        skinned.sharedMesh.boneWeights = weights.ToArray();
        skinned.sharedMesh.bindposes = bindPoses.ToArray();
        Mesh sharedMesh = skinned.sharedMesh; //touch mesh
        skinned.sharedMesh.RecalculateBounds();
        skinned.rootBone = this.transform;
    }

    Transform GetBone(Component component)
    {
        Animation animation = GetComponent<Animation>();

        if (animation == null)
            GetComponentInParent<Animation>();

        if (animation == null) //just to be sure
            return component.transform;

        return animation.transform;
    }

    /// <summary>
    /// Merges skinned sources into a plain MeshFilter and MeshRenderer; unlike the other merges, it
    /// deactivates each source GameObject instead of disabling a renderer.
    /// </summary>
    void CombineToSkinnedMesh(Material material, List<SkinnedMeshRenderer> renderers)
    {
        if (material == null || renderers == null || renderers.Count <= drawCallThreshold)
            return;

        List<Transform> bones = new List<Transform>();
        List<BoneWeight> weights = new List<BoneWeight>();
        List<CombineInstance> combines = new List<CombineInstance>();

        CombineInstance[] combine = new CombineInstance[renderers.Count];

        for (int i = 0; i < renderers.Count; i++)
        {
            combine[i].mesh = renderers[i].sharedMesh;
            combine[i].transform = renderers[i].transform.localToWorldMatrix;
            renderers[i].gameObject.SetActive(false);
        }

        GameObject batch = new GameObject(material.name);
        batch.layer = 13;
        MeshFilter mesh = batch.AddComponent<MeshFilter>();
        mesh.mesh = new Mesh();
        mesh.mesh.CombineMeshes(combine, true, true);
        Renderer r = batch.AddComponent<MeshRenderer>();
        r.sharedMaterial = material;
        batch.transform.parent = combinedParent;
    }
}
