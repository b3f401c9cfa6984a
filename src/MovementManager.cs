using System;
using System.Collections.Generic;
using JalveVio.Bottango;
using JalveVio.Bottango.Movement;

public static class MovementManager
{
    /// <summary>
    /// Curves to play together, lasting at least minimumDurationInMS: a driver whose last curve ends
    /// sooner holds its end value with one more curve up to the minimum. Nothing here plays a sequence,
    /// so onComplete and onCancel are not called; exports read curvesToPlay.
    /// </summary>
    public class MovementSequence
    {
        public readonly List<IMovementCurve> curvesToPlay;

        public MovementSequence(List<IMovementCurve> curves, Action onComplete, Action onCancel, long minimumDurationInMS)
        {
            curvesToPlay = new List<IMovementCurve>(curves);
            Dictionary<AnimatableDriver, MovementCurve> lastCurves = new Dictionary<AnimatableDriver, MovementCurve>();
            foreach (MovementCurve curve in curves)
            {
                AnimatableDriver driver = curve.GetAnimatableDriver();
                if (!lastCurves.ContainsKey(driver) || End(curve) > End(lastCurves[driver]))
                {
                    lastCurves[driver] = curve;
                }
            }
            foreach (var driverAndCurve in lastCurves)
            {
                long end = End(driverAndCurve.Value);
                if (end < minimumDurationInMS)
                {
                    curvesToPlay.Add(new MovementCurve(driverAndCurve.Key, end, minimumDurationInMS - end, driverAndCurve.Value.endValue, driverAndCurve.Value.endValue, false));
                }
            }
        }

        static long End(IMovementCurve curve)
        {
            return curve.GetStartTimeInMS() + curve.GetDurrationInMS();
        }
    }
}
