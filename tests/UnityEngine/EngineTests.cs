using UnityEngine;
using Xunit;

namespace Tests.Unity
{
    // Each test starts from a fresh engine scene (one per test flow).
    public class EngineTests
    {
        [Fact]
        public void CaravanLightTurnsBackWhiteAfterItsWaitForSeconds()
        {
            UnityEngine.Engine.Reset();
            // Each Frame advances time by 0.1 seconds, so the assertions below pin the colour
            // change to the second frame.
            UnityEngine.Engine.FrameStep = 0.1f;
            Material material = new Material((Shader)null);
            UnityEngine.Engine.LoadScene(() =>
            {
                GameObject light = new GameObject("Light");
                light.AddComponent<MeshRenderer>().sharedMaterial = material;
                new GameObject("Caravan").AddComponent<CaravanEffect>().Light = light;
            });
            Assert.Equal(Color.grey, material.color);

            UnityEngine.Engine.Frame();
            Assert.Equal(Color.grey, material.color);
            UnityEngine.Engine.Frame();
            Assert.Equal(Color.white, material.color);
        }

        [Fact]
        public void MissingPrefabLoadsAsAPlaceholderOfItsClassThatTheCodeRuns()
        {
            UnityEngine.Engine.Reset();
            GameObject prefab = (GameObject)Resources.Load("UserInterfaces/PollWindowUIManager");
            GameObject window = (GameObject)Object.Instantiate(prefab);
            PollWindowUIManager manager = window.GetComponent<PollWindowUIManager>();

            // The call changes the border objects of the clone; the last assertion shows that the
            // prefab's own border object keeps its active state.
            manager.isBorderURL(true);

            Assert.Equal("PollWindowUIManager(Clone)", window.name);
            Assert.Same(window.transform, manager.textureBorder.transform.parent);
            Assert.True(manager.textureBorder.activeSelf);
            Assert.False(manager.uiSpriteBorder.activeSelf);
            Assert.True(prefab.GetComponent<PollWindowUIManager>().uiSpriteBorder.activeSelf);
        }
    }
}
