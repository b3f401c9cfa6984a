// Stand-in for the engine's UnityEngine.Material: a type only; there is no renderer.
namespace UnityEngine
{
    public class Material : Object
    {
    }
}
