namespace JalveVio.Bottango.Controllers
{
    /// <summary>
    /// Maps one live input onto an animatable's movement.
    /// </summary>
    public class ControlMap_Movement : ILiveControlMap
    {
        public IAnimatable animatable { get; }

        public ControlMap_Movement(IAnimatable animatable)
        {
            this.animatable = animatable;
        }
    }
}
