// Stand-in for the engine's UnityEngine.MonoBehaviour: a component with scripts; Awake runs on AddComponent.
namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
    }
}
