/*
 * A move of one driver from startValue to endValue, eased or not, over a span in milliseconds. Its
 * fields are fixed at construction, so a changed move needs a new curve. Sampling builds a
 * SerialCurve from these fields and asks it for the value, so the editor samples through the same
 * curve type the serial library uses.
 */
using System.Collections.Generic;
using BotTangoSerial;

namespace JalveVio.Bottango.Movement
{
    /// <summary>
    /// One driver's move from a start value to an end value over a time span; it drives the hardware
    /// effectors of the driver and of its sub-animatables.
    /// </summary>
    public class MovementCurve : IMovementCurve
    {
        readonly AnimatableDriver driver;
        readonly long startTimeInMS;
        readonly long durationInMS;
        public readonly float startValue;
        public readonly float endValue;
        public readonly bool eased;

        public MovementCurve(AnimatableDriver driver, long startTimeInMS, long durationInMS, float startValue, float endValue, bool eased)
        {
            this.driver = driver;
            this.startTimeInMS = startTimeInMS;
            this.durationInMS = durationInMS;
            this.startValue = startValue;
            this.endValue = endValue;
            this.eased = eased;
        }

        public long GetStartTimeInMS()
        {
            return startTimeInMS;
        }

        public long GetDurrationInMS()
        {
            return durationInMS;
        }

        public float GetValueAtTime(long timeInMS)
        {
            // A new SerialCurve is built on each call, so no state carries over between samples.
            return new SerialCurve(startTimeInMS, durationInMS, startValue, endValue, eased).GetValueAtTime(timeInMS);
        }

        public bool HasHardwareEffectors()
        {
            // Builds the whole effector list only to check that it is not empty.
            return GetHardwareEffectors().Count > 0;
        }

        public AnimatableDriver GetAnimatableDriver()
        {
            return driver;
        }

        public List<IHardwareEffector> GetHardwareEffectors()
        {
            return driver.GetHardwareEffectors(true);
        }
    }
}
