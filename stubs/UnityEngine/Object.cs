// Stand-in for the Unity engine (UnityEngine.dll): the host is not rebuilt, only what the game calls.
namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }
}
