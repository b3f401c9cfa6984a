namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// Fires events as it is animated; it has no home value.
    /// </summary>
    public class EventCaster : Part, IAnimatable
    {
        public AnimatableDriver GetAnimatableDriver()
        {
            return Driver;
        }
    }
}
