// Stand-in for the engine's UnityEngine.Object: only the calls this project makes. The scene is static
// and there is no frame loop, so Destroy acts at once; a destroyed object compares equal to null.
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        bool destroyed;

        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject.scene.SelectMany(gameObject => gameObject.components).OfType<T>().FirstOrDefault();
        }

        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.children.ToArray())
                {
                    Destroy(child.gameObject);
                }
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                GameObject.scene.Remove(gameObject);
                gameObject.components.ForEach(component => component.destroyed = true);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }

        public static void DestroyImmediate(Object obj)
        {
            Destroy(obj);
        }

        public static bool operator ==(Object a, Object b)
        {
            return a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }
    }
}
