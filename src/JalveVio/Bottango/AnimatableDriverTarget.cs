namespace JalveVio.Bottango
{
    /// <summary>
    /// A value, movement from 0 to 1, for one driver to reach.
    /// </summary>
    public class AnimatableDriverTarget : IAnimatableDriverTarget
    {
        readonly AnimatableDriver driver;
        public readonly float value;

        public AnimatableDriverTarget(AnimatableDriver driver, float value)
        {
            this.driver = driver;
            this.value = value;
        }

        public AnimatableDriver GetAnimatableDriver()
        {
            return driver;
        }
    }
}
