/*
 * Carries the streaming strategy and the instant-command rate that command intents read.
 */
namespace BotTangoSerial
{
    public class CommandConfiguration_BottangoSerialAPI : ICommandConfiguration
    {
        public BTO_STREAMING_STRATEGY DriverCurveStrategy { get; set; }
        public int InstantOnlyTargetHz { get; set; }
    }
}
