using System;
using System.Collections.Generic;
using JalveVio.Bottango;
using JalveVio.Bottango.Movement;

/// <summary>
/// Moves drivers to targets at the jog speed.
/// </summary>
public static class Jogger
{
    /// <summary>
    /// How long a move over the whole range, movement 0 to 1, takes.
    /// </summary>
    public const float msPerFullMovement = 1000;

    public class JogParams
    {
        public List<IAnimatableDriverTarget> targets;
        /// <summary>
        /// The sub-animatables and siblings of these targets' animatables get no curve of their own.
        /// </summary>
        public List<IAnimatableDriverTarget> animatablesToIgnoreSubanimatablesAndSiblings = new List<IAnimatableDriverTarget>();
        public bool curved;
        /// <summary>
        /// Where a driver starts instead of its current value.
        /// </summary>
        public List<IAnimatableDriverTarget> startingOverrideTargets = new List<IAnimatableDriverTarget>();
        public long startTimeOffsetInMS;
        public bool forceIfAlreadyAtTarget;

        public JogParams(List<IAnimatableDriverTarget> targets)
        {
            this.targets = targets;
        }
    }

    public static List<IMovementCurve> GetJogCurves(JogParams jogParams)
    {
        List<IAnimatable> animatablesToSkip = new List<IAnimatable>();
        foreach (var target in jogParams.animatablesToIgnoreSubanimatablesAndSiblings)
        {
            animatablesToSkip.AddRange(target.GetAnimatableDriver().GetAllSubAnimatables(false, true));
            animatablesToSkip.AddRange(target.GetAnimatableDriver().GetAllSiblingAnimatables());
        }

        List<IMovementCurve> curves = new List<IMovementCurve>();
        foreach (AnimatableDriverTarget target in jogParams.targets)
        {
            AnimatableDriver driver = target.GetAnimatableDriver();
            if (animatablesToSkip.Contains(driver.animatable))
            {
                continue;
            }
            float startValue = driver.value;
            var startingOverride = jogParams.startingOverrideTargets.Find(overrideTarget => overrideTarget.GetAnimatableDriver() == driver);
            if (startingOverride != null)
            {
                startValue = ((AnimatableDriverTarget)startingOverride).value;
            }
            if (startValue == target.value && !jogParams.forceIfAlreadyAtTarget)
            {
                continue;
            }
            long durationInMS = (long)Math.Round(Math.Abs(target.value - startValue) * msPerFullMovement);
            curves.Add(new MovementCurve(driver, jogParams.startTimeOffsetInMS, durationInMS, startValue, target.value, jogParams.curved));
        }
        return curves;
    }
}
