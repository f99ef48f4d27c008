using UnityEngine;
using Xunit;

namespace Tests.Unity
{
    // The engine's scene belongs to the thread that runs it; each test starts from a fresh one.
    public class EngineTests
    {
        public class AppDelegateDouble : MonoBehaviour
        {
        }

        [Fact]
        public void AppDelegateStartupEnablesTheDisabledAppDelegateOnTheSecondFrame()
        {
            UnityEngine.Engine.Reset();
            AppDelegateDouble appDelegate = null;
            UnityEngine.Engine.LoadScene(() =>
            {
                GameObject start = new GameObject("Start");
                appDelegate = start.AddComponent<AppDelegateDouble>();
                appDelegate.enabled = false;
                start.AddComponent<AppDelegateStartup>().AppDelegate = appDelegate;
            });

            UnityEngine.Engine.Frame();
            Assert.False(appDelegate.enabled);
            UnityEngine.Engine.Frame();
            Assert.True(appDelegate.enabled);
        }

        [Fact]
        public void CaravanLightTurnsBackWhiteAfterItsWaitForSeconds()
        {
            UnityEngine.Engine.Reset();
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

            manager.isBorderURL(true);

            Assert.Equal("PollWindowUIManager(Clone)", window.name);
            Assert.Same(window.transform, manager.textureBorder.transform.parent);
            Assert.True(manager.textureBorder.activeSelf);
            Assert.False(manager.uiSpriteBorder.activeSelf);
            Assert.True(prefab.GetComponent<PollWindowUIManager>().uiSpriteBorder.activeSelf);
        }
    }
}
