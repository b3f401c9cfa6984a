using System.Collections.Generic;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.Movement;

namespace JalveVio.Bottango
{
    /// <summary>
    /// A track of movement curves, in start order. A pose mixer's internal track also names the pose
    /// whose weight it animates.
    /// </summary>
    public class MovementAnimationTrack : BotAnimationTrack
    {
        public List<MovementCurve> curves = new List<MovementCurve>();
        public TargetPose targetPose;

        /// <summary>
        /// The value of the last curve that has started, or of the first curve before any has; the
        /// driver's current value on a track without curves.
        /// </summary>
        public float GetValueAtTime(long timeInMS)
        {
            MovementCurve activeCurve = null;
            foreach (MovementCurve curve in curves)
            {
                if (activeCurve == null || curve.GetStartTimeInMS() <= timeInMS)
                {
                    activeCurve = curve;
                }
            }
            return activeCurve == null ? GetAnimatableDriver().value : activeCurve.GetValueAtTime(timeInMS);
        }
    }
}
