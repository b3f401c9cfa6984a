namespace JalveVio.Bottango
{
    /// <summary>
    /// The animation of one animatable in a clip. When the animatable is deleted the track keeps
    /// its name in cachedAnimatableName.
    /// </summary>
    public class BotAnimationTrack
    {
        public IAnimatable animatable;
        public string cachedAnimatableName;

        public AnimatableDriver GetAnimatableDriver()
        {
            return animatable.GetAnimatableDriver();
        }
    }
}
