/*
 * Plain value type describing how UVs are scaled, offset, tiled and mirrored. Identity returns
 * unit scale, zero offset and every flag false. IsIdentity checks scale, offset and mirroring
 * only, so a transform with tiling on still counts as identity.
 */
namespace EvdaFen.Fob
{
    using UnityEngine;

    public struct UVTransform
    {
        public Vector2 uvScale;
        public Vector2 uvOffset;
        public bool uTile;
        public bool vTile;
        public bool uMirror;
        public bool vMirror;

        public static UVTransform Identity
        {
            get
            {
                return new UVTransform
                {
                    uvScale = Vector2.one,
                    uvOffset = Vector2.zero,
                    uTile = false,
                    vTile = false,
                    uMirror = false,
                    vMirror = false
                };
            }
        }

        public bool IsIdentity
        {
            get
            {
                // The floats are compared exactly, so a scale of 1.0000001 is not treated as
                // identity.
                return uvScale.x == 1f && uvScale.y == 1f &&
                    uvOffset.x == 0f && uvOffset.y == 0f &&
                    uMirror == false && vMirror == false;
            }
        }
    }
}
