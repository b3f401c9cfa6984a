/*
 * An ordered list of live control maps, with lookup, index and removal by animatable.
 */
using System.Collections.Generic;

namespace JalveVio.Bottango.Controllers
{
    /// <summary>
    /// Live control: at most one control map per animatable, in order.
    /// </summary>
    public class ControlScheme
    {
        public List<ILiveControlMap> controlMaps = new List<ILiveControlMap>();

        public ILiveControlMap GetControlMapForAnimatable(IAnimatable animatable)
        {
            // Null when no map has this animatable.
            return controlMaps.Find(controlMap => controlMap.animatable == animatable);
        }

        public int GetIndexOfControlmap(ILiveControlMap controlMap)
        {
            // -1 when the map is not in this scheme.
            return controlMaps.IndexOf(controlMap);
        }

        public void DeregisterControlMap(IAnimatable animatable)
        {
            // Removes every map for the animatable, and does nothing when there is none.
            controlMaps.RemoveAll(controlMap => controlMap.animatable == animatable);
        }
    }
}
