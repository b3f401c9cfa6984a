using System;

namespace BotTangoSerial
{
    /// <summary>
    /// A movement from one value to another over a time span, as a controller plays it.
    /// </summary>
    public class SerialCurve : ISerialCurve
    {
        public long StartTime { get; }
        public readonly long durationInMS;
        public readonly float startValue;
        public readonly float endValue;
        public readonly bool eased;

        public SerialCurve(long startTime, long durationInMS, float startValue, float endValue, bool eased)
        {
            StartTime = startTime;
            this.durationInMS = durationInMS;
            this.startValue = startValue;
            this.endValue = endValue;
            this.eased = eased;
        }

        /// <summary>
        /// The start value before the curve, the end value after it; eased curves follow a smoothstep.
        /// </summary>
        public float GetValueAtTime(long timeInMS)
        {
            float t = durationInMS <= 0 ? 1 : Math.Clamp((timeInMS - StartTime) / (float)durationInMS, 0, 1);
            if (eased)
            {
                t = t * t * (3 - 2 * t);
            }
            return startValue + (endValue - startValue) * t;
        }

        public ISerialCurve CloneAndOffsetByTime(long offsetInMS)
        {
            return new SerialCurve(StartTime + offsetInMS, durationInMS, startValue, endValue, eased);
        }

        public CommandIntent GetSetCurveCommandIntent(SerialHardwareConfiguration configuration)
        {
            return new CommandIntent_SetCurve(this, configuration);
        }
    }
}
