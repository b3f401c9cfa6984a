/*
 * Holds one animatable's value and home value, and finds what that animatable moves. GetSubTargets
 * walks from a target: a joint adds its linked motor at the same value, and a pose blend or mixer
 * adds the targets of its poses, optionally recursing. GetAllSubAnimatables and
 * GetHardwareEffectors walk with every pose of a blend.
 * GetAllSubAnimatableDriverTargetsForThisAnimatableDriverTarget keeps only the blend pose nearest
 * the value. ConvertMovementCurveToSerialCurve copies a movement curve's timing and values into a
 * SerialCurve for export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BotTangoSerial;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.Movement;

namespace JalveVio.Bottango
{
    /// <summary>
    /// Moves one animatable: its current value and home value are movement from 0 to 1. A joint drives
    /// its linked motor, and joints linked to the same motor are siblings; a pose blend or mixer drives
    /// the animatables of its poses.
    /// </summary>
    public class AnimatableDriver
    {
        public readonly IAnimatable animatable;
        public float value;
        /// <summary>
        /// Null for an event caster, which has no home value.
        /// </summary>
        public float? homeValue;

        public AnimatableDriver(IAnimatable animatable)
        {
            this.animatable = animatable;
            // Every animatable except an event caster starts with home value 0.
            homeValue = animatable is EventCaster ? null : 0f;
        }

        public List<IAnimatable> GetAllSubAnimatables(bool includeSelf, bool recursive)
        {
            List<IAnimatable> output = new List<IAnimatable>();
            if (includeSelf)
            {
                output.Add(animatable);
            }
            // The walk starts from the current value, but with all poses, so every pose of a blend
            // counts whatever the value. The Contains check drops repeats, such as a motor reached
            // through two poses.
            foreach (var target in GetSubTargets(new AnimatableDriverTarget(this, value), recursive, true))
            {
                if (!output.Contains(target.GetAnimatableDriver().animatable))
                {
                    output.Add(target.GetAnimatableDriver().animatable);
                }
            }
            return output;
        }

        public List<IAnimatable> GetAllSiblingAnimatables()
        {
            if (animatable is ArticulationJoint joint && joint.motorLink != null)
            {
                // Goes through the joint's motor to every joint linked to that motor, leaving out
                // this joint.
                return joint.motorLink.motor.jointLinks.Select(link => (IAnimatable)link.articulationJoint).Where(sibling => sibling != animatable).ToList();
            }
            return new List<IAnimatable>();
        }

        public IAnimatableDriverTarget GetHomeTarget()
        {
            // Returns null exactly when homeValue is null, which is the event-caster case.
            return homeValue == null ? null : new AnimatableDriverTarget(this, (float)homeValue);
        }

        public List<IHardwareEffector> GetHardwareEffectors(bool includeSubAnimatables = false)
        {
            List<IHardwareEffector> output = new List<IHardwareEffector>();
            if (animatable is IHardwareEffector effector)
            {
                output.Add(effector);
            }
            if (includeSubAnimatables)
            {
                foreach (var subAnimatable in GetAllSubAnimatables(false, true))
                {
                    // GetAllSubAnimatables already recursed, so each sub-animatable adds only
                    // itself if it is an effector; effectors already listed are skipped.
                    output.AddRange(subAnimatable.GetAnimatableDriver().GetHardwareEffectors().Where(subEffector => !output.Contains(subEffector)));
                }
            }
            return output;
        }

        /// <summary>
        /// A joint's motor follows the joint's value; a pose blend at a value takes the pose of the
        /// weight point nearest to it along x; a pose mixer takes the targets of all its poses.
        /// </summary>
        public List<IAnimatableDriverTarget> GetAllSubAnimatableDriverTargetsForThisAnimatableDriverTarget(IAnimatableDriverTarget target, bool recursive)
        {
            return GetSubTargets(target, recursive, false);
        }

        List<IAnimatableDriverTarget> GetSubTargets(IAnimatableDriverTarget target, bool recursive, bool allPoses)
        {
            // The cast throws for any IAnimatableDriverTarget that is not an
            // AnimatableDriverTarget.
            float targetValue = ((AnimatableDriverTarget)target).value;
            List<IAnimatableDriverTarget> output = new List<IAnimatableDriverTarget>();
            if (animatable is ArticulationJoint joint && joint.motorLink != null)
            {
                // The motor takes the joint's value unchanged: a joint target of 0.6 gives its
                // motor a target of 0.6.
                output.Add(new AnimatableDriverTarget(joint.motorLink.motor.GetAnimatableDriver(), targetValue));
            }
            // Weight points at x 0 and x 1 with value 0.3 give distances 0.3 and 0.7, so the x 0
            // pose wins. OrderBy is stable, so on a tie the earlier point wins. A blend with no
            // points falls through to GetPoses and adds nothing.
            List<TargetPose> poses = !allPoses && animatable is PoseBlend blend && blend.weightPoints.Count > 0
                ? new List<TargetPose>() { blend.weightPoints.OrderBy(point => Math.Abs(point.position.x - targetValue)).First().targetPose }
                : GetPoses();
            foreach (TargetPose pose in poses)
            {
                output.AddRange(pose.GetCurrentPose(false).Values);
            }
            if (recursive)
            {
                // Iterates a copy because targets are appended while looping. Only first-level
                // targets are expanded here; deeper levels come from the recursive call, and
                // repeats are not removed.
                foreach (var subTarget in output.ToList())
                {
                    output.AddRange(subTarget.GetAnimatableDriver().GetSubTargets(subTarget, true, allPoses));
                }
            }
            return output;
        }

        List<TargetPose> GetPoses()
        {
            if (animatable is PoseBlend blend)
            {
                return blend.weightPoints.Select(point => point.targetPose).ToList();
            }
            // Anything that is neither a blend nor a mixer has no poses.
            return animatable is PoseMixer mixer ? mixer.targetPoses : new List<TargetPose>();
        }

        public ISerialCurve ConvertMovementCurveToSerialCurve(IMovementCurve curve)
        {
            // The cast throws for any curve type other than MovementCurve.
            var movementCurve = (MovementCurve)curve;
            return new SerialCurve(movementCurve.GetStartTimeInMS(), movementCurve.GetDurrationInMS(), movementCurve.startValue, movementCurve.endValue, movementCurve.eased);
        }
    }
}
