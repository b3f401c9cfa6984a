// Stand-in for the engine's UnityEngine.SerializeField: marks a field the inspector shows.
namespace UnityEngine
{
    public class SerializeField : System.Attribute
    {
    }
}
