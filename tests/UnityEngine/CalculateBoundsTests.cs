/*
 * Checks that CalculateBounds boxes a rotated and scaled box collider in world space, and that
 * with ColliderBased off every corner collapses to the object's position.
 */
using UnityEngine;
using Xunit;

namespace Tests.Unity
{
    public class CalculateBoundsTests
    {
        [Fact]
        public void CornersBoxTheColliderInWorldSpaceAndFallBackToThePositionWithoutMeshes()
        {
            // Reset gives a fresh engine scene, so objects left by earlier tests are not found.
            UnityEngine.Engine.Reset();
            var go = new GameObject("structure");
            go.transform.position = new Vector3(1f, 2f, 3f);
            go.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            go.transform.localScale = new Vector3(2f, 1f, 1f);
            go.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 4f);
            CalculateBounds bounds = go.AddComponent<CalculateBounds>();

            bounds.UpdateCorners();

            // Scaled to 2 x 2 x 4, then turned a quarter about y: 4 wide, 2 high, 2 deep.
            Assert.True((bounds.Corners[0] - new Vector3(3f, 3f, 4f)).magnitude < 1e-4f, bounds.Corners[0].ToString("F4"));
            // Corner 0 is the centre (1, 2, 3) plus the half extents (2, 1, 1), giving (3, 3, 4),
            // and corner 6 is the centre minus them, giving (-1, 1, 2).
            Assert.True((bounds.Corners[6] - new Vector3(-1f, 1f, 2f)).magnitude < 1e-4f, bounds.Corners[6].ToString("F4"));

            // With ColliderBased false and no meshes on the object, UpdateCorners puts every
            // corner at the transform's position.
            bounds.ColliderBased = false;
            bounds.UpdateCorners();
            foreach (Vector3 corner in bounds.Corners)
                Assert.Equal(go.transform.position, corner);
        }
    }
}
