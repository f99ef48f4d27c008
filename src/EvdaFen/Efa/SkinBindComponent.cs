using EvdaFen.Fob;
using UnityEngine;

namespace EvdaFen.Efa
{
    /// <summary>
    /// Binds a skin of a character package to the bones of the character wearing it: the bone
    /// named at each index of the skin binding block is found in the character's body, with the
    /// bind pose read for it.
    /// </summary>
    public class SkinBindComponent : MonoBehaviour
    {
        /// <summary>
        /// How far MakeFatMesh moves each vertex along its normal.
        /// </summary>
        public float FatOffset = 0.005f;

        public Transform[] Bones;
        public Matrix4x4[] BindPoses;

        /// <summary>
        /// Bones missing from the body stay null.
        /// </summary>
        public void Bind(SkinBindingBlock skin, Character character)
        {
            Bones = new Transform[skin.boneNames.Length];
            for (int i = 0; i < Bones.Length; i++)
                Bones[i] = character.FindBone(skin.boneNames[i]);
            BindPoses = skin.bonePoses;

            var skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
            if (skinnedMeshRenderer != null)
            {
                skinnedMeshRenderer.bones = Bones;
                if (skinnedMeshRenderer.sharedMesh != null)
                    skinnedMeshRenderer.sharedMesh.bindposes = BindPoses;
            }
        }

        /// <summary>
        /// Thickens the skinned mesh by moving every vertex FatOffset along its normal, so the skin
        /// covers what is worn under it. Each call thickens it once more.
        /// </summary>
        public void MakeFatMesh()
        {
            var skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
            if (skinnedMeshRenderer == null || skinnedMeshRenderer.sharedMesh == null)
                return;
            Mesh mesh = skinnedMeshRenderer.sharedMesh;
            Vector3[] vertices = mesh.vertices;
            Vector3[] normals = mesh.normals;
            for (int i = 0; i < vertices.Length && i < normals.Length; i++)
                vertices[i] += normals[i] * FatOffset;
            mesh.vertices = vertices;
            mesh.RecalculateBounds();
        }
    }
}
