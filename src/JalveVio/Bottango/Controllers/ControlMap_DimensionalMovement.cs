using System.Collections.Generic;

namespace JalveVio.Bottango.Controllers
{
    /// <summary>
    /// A pose mixer's control map: one submap per pose, in the order of the mixer's poses.
    /// </summary>
    public class ControlMap_DimensionalMovement : ControlMap_Movement
    {
        public List<ControlMap_Movement> submaps = new List<ControlMap_Movement>();

        public ControlMap_DimensionalMovement(IAnimatable animatable) : base(animatable)
        {
        }
    }
}
