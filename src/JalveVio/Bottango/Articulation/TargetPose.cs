using System.Collections.Generic;

namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// A stored pose: a target for each of its animatables.
    /// </summary>
    public class TargetPose : Part
    {
        public Dictionary<IAnimatable, IAnimatableDriverTarget> pose = new Dictionary<IAnimatable, IAnimatableDriverTarget>();

        /// <summary>
        /// A new map; with fromCurrentValues, each animatable's target is its driver's current value.
        /// </summary>
        public Dictionary<IAnimatable, IAnimatableDriverTarget> GetCurrentPose(bool fromCurrentValues)
        {
            Dictionary<IAnimatable, IAnimatableDriverTarget> output = new Dictionary<IAnimatable, IAnimatableDriverTarget>();
            foreach (var animatableToTarget in pose)
            {
                AnimatableDriver driver = animatableToTarget.Key.GetAnimatableDriver();
                output.Add(animatableToTarget.Key, fromCurrentValues ? new AnimatableDriverTarget(driver, driver.value) : animatableToTarget.Value);
            }
            return output;
        }

        /// <summary>
        /// The caller records the removed targets when the change is undoable.
        /// </summary>
        public void DeleteAnimatable(List<IAnimatable> animatables, bool undoable)
        {
            foreach (IAnimatable animatable in animatables)
            {
                pose.Remove(animatable);
            }
        }

        /// <summary>
        /// Points each animatable that was cloned at its clone, at the same value.
        /// </summary>
        public void RemapAnimatablesAfterClone(Dictionary<Part, Part> originalToClone)
        {
            Dictionary<IAnimatable, IAnimatableDriverTarget> remapped = new Dictionary<IAnimatable, IAnimatableDriverTarget>();
            foreach (var animatableToTarget in pose)
            {
                IAnimatable animatable = animatableToTarget.Key is Part part && originalToClone.ContainsKey(part) ? originalToClone[part] as IAnimatable : animatableToTarget.Key;
                remapped.Add(animatable, new AnimatableDriverTarget(animatable.GetAnimatableDriver(), ((AnimatableDriverTarget)animatableToTarget.Value).value));
            }
            pose = remapped;
        }
    }
}
