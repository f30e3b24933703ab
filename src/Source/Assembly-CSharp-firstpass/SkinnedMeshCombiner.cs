/*
 * Merges several skinned meshes into one SkinnedMeshRenderer per shared material, each placed on a
 * new child of a target object. CombineMeshes builds one bone list with no duplicates across all
 * renderers (via GetBones and _boneDirectory), remaps every bone weight into it, and fills
 * per-material MatGroupData entries that stay in the instance between calls. CombineMeshes2
 * instead groups renderers by material and hands each group to Combine2, which appends each
 * renderer's bones as they are and shifts weight indices by a running offset. Both paths bake
 * source meshes into the target's local space, build bind poses from the bones' current world
 * matrices and deactivate the source GameObjects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkinnedMeshCombiner : Singleton<SkinnedMeshCombiner>
{
    /// <summary>
    /// Maps each distinct bone Transform to its index in _bones; emptied and refilled by GetBones
    /// on every CombineMeshes call.
    /// </summary>
    private Dictionary<Transform, int> _boneDirectory;
    /// <summary>
    /// One entry per shared material seen by CombineMeshes; entries stay in the dictionary across
    /// calls, and only their lists are emptied at the start of the next call.
    /// </summary>
    private Dictionary<Material, MatGroupData> _matGroups;
    private List<Transform> _bones;
    private List<Matrix4x4> _bindposes;

    /// <summary>
    /// CombineMeshes dereferences these collections, so it must not run before Start has created
    /// them.
    /// </summary>
    private void Start()
    {
        _boneDirectory = new Dictionary<Transform, int>();
        _bones = new List<Transform>();
        _matGroups = new Dictionary<Material, MatGroupData>();
        _bindposes = new List<Matrix4x4>();
    }

    public void CombineMeshes(SkinnedMeshRenderer[] renderers, GameObject targetObject)
    {
        // Emptying each group's lists keeps meshes and weights from an earlier call from being
        // merged a second time.
        foreach(KeyValuePair<Material, MatGroupData> pair in _matGroups)
        { 
            pair.Value.BoneWeights.Clear();
            pair.Value.PreMergedMesh.Clear();
        }
        _bones.Clear();
        _boneDirectory.Clear();
        // Must run before the weight loop, because every lookup below expects each renderer bone
        // to already be in _boneDirectory.
        GetBones(renderers, _bones);

        foreach (SkinnedMeshRenderer smr in renderers)
        {
            MatGroupData group;
            if (!_matGroups.TryGetValue(smr.sharedMaterial, out group))
            {
                group = new MatGroupData() { Material = smr.sharedMaterial };
                _matGroups[smr.sharedMaterial] = group;
            }
            
            BoneWeight[] boneWeights = smr.sharedMesh.boneWeights;
            for (int j = 0; j < boneWeights.Length; j++)
            {
                BoneWeight weight = boneWeights[j];
                // Turns the renderer-local bone index into the shared index: if renderer A has
                // bones [hip, spine] and B has [spine, head], B's local index 1 (head) becomes 2.
                weight.boneIndex0 = _boneDirectory[smr.bones[weight.boneIndex0]];
                weight.boneIndex1 = _boneDirectory[smr.bones[weight.boneIndex1]];
                weight.boneIndex2 = _boneDirectory[smr.bones[weight.boneIndex2]];
                weight.boneIndex3 = _boneDirectory[smr.bones[weight.boneIndex3]];
                group.BoneWeights.Add(weight);
            }
            smr.sharedMesh.boneWeights = boneWeights;


            // Maps source vertices from the renderer's local space through world space into the
            // target's local space, where the combined mesh lives.
            CombineInstance combine = new CombineInstance { mesh = smr.sharedMesh, transform = targetObject.transform.worldToLocalMatrix * smr.transform.localToWorldMatrix };

            // Instances and weights are appended in the same renderer order, so after merging the
            // weight list lines up vertex by vertex, provided each source mesh has one weight per
            // vertex.
            group.PreMergedMesh.Add(combine);

            smr.gameObject.SetActive(false);
        }

        _bindposes.Clear();
        for (int i = 0; i < _bones.Count; i++)
        {
           
            // Maps a point from the target's local space into the bone's local space at its
            // current pose, so the merged mesh shows the pose the bones have at the time of
            // combining.
            _bindposes.Add(_bones[i].worldToLocalMatrix * targetObject.transform.localToWorldMatrix);
        }

        // One bone array and one bind-pose array serve every material's mesh, since all remapped
        // weights index the same _bones list.
        Transform[] transforms = _bones.ToArray();
        Matrix4x4[] bindposes = _bindposes.ToArray();
        foreach (var pair in _matGroups)
        {
            // create a new SkinnedMeshRenderer
            Mesh skinnedMesh = new Mesh();
            Debug.Log("Merging " + pair.Value.PreMergedMesh.Count + " skinned meshes with material " + pair.Value.Material.name);
            // Merges all instances into a single submesh and applies each instance's transform
            // matrix.
            skinnedMesh.CombineMeshes(pair.Value.PreMergedMesh.ToArray(), true, true);
            skinnedMesh.bindposes = bindposes;
            skinnedMesh.boneWeights = pair.Value.BoneWeights.ToArray();

            var combined = new GameObject("Skinned_" + pair.Value.Material.name);
            combined.transform.SetParent(targetObject.transform, false);
            SkinnedMeshRenderer cskin = combined.AddComponent<SkinnedMeshRenderer>();
            cskin.sharedMesh = skinnedMesh;
            cskin.sharedMaterial = pair.Value.Material;
            cskin.bones = transforms;
        }
    }
    
    /// <summary>
    /// Adds bones in first-seen order; the index counter starts at 0, so it matches positions in
    /// the list only because both collections were emptied beforehand.
    /// </summary>
    private void GetBones(SkinnedMeshRenderer[] renderers, List<Transform> bones)
    {
        int index = 0;
        foreach (SkinnedMeshRenderer smr in renderers)
        {
            Transform[] trs = smr.bones;
            foreach (Transform tr in trs)
            {
                if (!_boneDirectory.ContainsKey(tr))
                {
                    _boneDirectory[tr] = index;
                    bones.Add(tr);
                    index++;
                }
            }
        }
    }

    /// <summary>
    /// Each distinct sharedMaterial gets its own child object and a separate Combine2 call.
    /// </summary>
    public void CombineMeshes2(SkinnedMeshRenderer[] renderers, GameObject targetObject)
    {
        // group all skinned mesh renderers by their shared material
        IEnumerable<IGrouping<Material, SkinnedMeshRenderer>> renderersByMat =
            renderers.GroupBy(x => x.sharedMaterial);

        // for each group, combine all the meshes, and use the group's material
        foreach (var rendererGroup in renderersByMat)
        {
            var combined = new GameObject("Skinned_" + rendererGroup.Key.name);
            combined.transform.SetParent(targetObject.transform, false);
            Combine2(rendererGroup.ToArray(), combined, rendererGroup.Key);
        }
    }

    /// <summary>
    /// Merges renderers that share one material onto the given object; the bone list keeps
    /// duplicates, so a bone used by two renderers appears twice with its own bind pose.
    /// </summary>
    public void Combine2(SkinnedMeshRenderer[] smRenderers, GameObject combined, Material mat)
    {
        var bones = new List<Transform>();
        var weights = new List<BoneWeight>();
        var cInstances = new List<CombineInstance>();

        int subMeshCount = 0;
        foreach (SkinnedMeshRenderer smr in smRenderers)
        {
            subMeshCount += smr.sharedMesh.subMeshCount;
        }

        int[] meshIndexArr = new int[subMeshCount];

        // Number of bones appended by earlier renderers: with 3 bones on the first renderer, the
        // second's local index 2 becomes 5.
        int boneOffset = 0;

        for (int i = 0; i < smRenderers.Length; i++)
        {
            SkinnedMeshRenderer smr = smRenderers[i];
            BoneWeight[] meshBoneweight = smr.sharedMesh.boneWeights;

            foreach (BoneWeight bw in meshBoneweight)
            {
                BoneWeight bWeight = bw;
                bWeight.boneIndex0 += boneOffset;
                bWeight.boneIndex1 += boneOffset;
                bWeight.boneIndex2 += boneOffset;
                bWeight.boneIndex3 += boneOffset;

                weights.Add(bWeight);
            }

            // Updated only after this renderer's weights are shifted, so they use the count of
            // bones before its own.
            boneOffset += smr.bones.Length;

            Transform[] meshBones = smr.bones;
            foreach (Transform bone in meshBones)
            {
                bones.Add(bone);
            }


            CombineInstance ci = new CombineInstance();
            ci.mesh = smr.sharedMesh;
            meshIndexArr[i] = ci.mesh.vertexCount;
            ci.transform = combined.transform.worldToLocalMatrix * smr.transform.localToWorldMatrix;
            cInstances.Add(ci);

            smr.gameObject.SetActive(false);
        }

        List<Matrix4x4> bindposes = new List<Matrix4x4>();
        for (int i = 0; i < bones.Count; i++)
        {
            // The bind pose is bone's inverse transformation matrix
            // In this case we revert the world matrix transformation to get all bones to the root position
            bindposes.Add(bones[i].worldToLocalMatrix * combined.transform.localToWorldMatrix);
        }

        //Assign the array to sharedMesh.bindposes
        SkinnedMeshRenderer renderer = combined.AddComponent<SkinnedMeshRenderer>();
        renderer.sharedMesh = new Mesh();
        // Merges into a single submesh in renderer order, matching the order of the weights list.
        renderer.sharedMesh.CombineMeshes(cInstances.ToArray(), true, true);

        renderer.sharedMaterial = mat;

        renderer.bones = bones.ToArray();

        renderer.sharedMesh.boneWeights = weights.ToArray();
        //Mesh.bindposes has to be an array of Matrix4x4 so convert the list
        renderer.sharedMesh.bindposes = bindposes.ToArray();

        // Bounds are rebuilt from the merged vertex positions.
        renderer.sharedMesh.RecalculateBounds();
    }

    /// <summary>
    /// Collects, for one material, the mesh instances and remapped bone weights CombineMeshes
    /// merges into a single mesh.
    /// </summary>
    private class MatGroupData
    {
        public readonly List<CombineInstance> PreMergedMesh;
        public List<BoneWeight> BoneWeights;
        public Material Material;

        public MatGroupData()
        {
            PreMergedMesh = new List<CombineInstance>();
            BoneWeights = new List<BoneWeight>();
        }
    }
}
