/*
 * Puts a Harness on a structure turned a quarter about y and checks where its spots ring the
 * structure. It also checks which spot FindClosestSpot hands a guest, and that the spot a guest
 * already occupies is still handed back to that same guest.
 */
using UnityEngine;
using Xunit;

namespace Tests.Unity
{
    public class HarnessTests
    {
        /// <summary>
        /// Compares vectors within 1e-4, so float rounding in the rotations does not fail the test,
        /// and prints both vectors at four decimals when the check fails.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected.ToString("F4") + " got " + actual.ToString("F4"));
        }

        [Fact]
        public void SpotsRingTheStructureAndTheClosestFreeOneIsHandedOut()
        {
            UnityEngine.Engine.Reset();
            var structure = new GameObject("structure");
            structure.transform.position = new Vector3(10f, 0f, 5f);
            structure.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            Harness harness = structure.AddComponent<Harness>();
            harness.SpotDistance = 2f;
            harness.CustomSpots = new Transform[0];
            UnityEngine.Engine.Frame();

            // Spot 0 lies SpotDistance along the turned forward (+x), at (12, 0, 5); spots 1 and 2
            // follow at 120-degree steps, each offset by (-1, ±√3) in x and z.
            Near(new Vector3(12f, 0f, 5f), harness.GetSpotPosition(0));
            Near(new Vector3(9f, 0f, 5f - Mathf.Sqrt(3f)), harness.GetSpotPosition(1));
            Near(new Vector3(9f, 0f, 5f + Mathf.Sqrt(3f)), harness.GetSpotPosition(2));

            var guest = new GameObject("guest");
            guest.transform.position = new Vector3(8f, 0f, 8f);
            int spot;
            // The guest at (8, 0, 8) is nearest spot 2, at (9, 0, about 6.73).
            Assert.True(harness.FindClosestSpot(guest, out spot));
            Assert.Equal(2, spot);
            Assert.True(harness.OccupySpot(guest, spot));
            Assert.True(harness.FindClosestSpot(guest, out spot));
            Assert.Equal(2, spot);

            // With RotatesWithObject the yaw is added to a forward that already carries it.
            harness.RotatesWithObject = true;
            // The yaw counts twice, 180 degrees in all, so spot 0 moves from +z to -z,
            // SpotDistance 2 from the centre: (10, 0, 5 - 2).
            Near(new Vector3(10f, 0f, 3f), harness.GetSpotPosition(0));
        }
    }
}
