/*
 * A curve that export can shift in time and turn into the intent that sets it on one effector.
 */
namespace BotTangoSerial
{
    public interface ISerialCurve
    {
        long StartTime { get; }
        ISerialCurve CloneAndOffsetByTime(long offsetInMS);
        CommandIntent GetSetCurveCommandIntent(SerialHardwareConfiguration configuration);
    }
}
