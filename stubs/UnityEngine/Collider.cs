// Stand-in for the engine's UnityEngine.Collider: a component type only; there is no physics.
namespace UnityEngine
{
    public class Collider : Component
    {
    }
}
