namespace BotTangoSerial
{
    /// <summary>
    /// Without a time: the whole curve as one command. With a time: the instant command that holds
    /// the curve's signal at that time.
    /// </summary>
    public class CommandIntent_SetCurve : CommandIntent
    {
        readonly SerialCurve curve;
        readonly SerialHardwareConfiguration configuration;

        public CommandIntent_SetCurve(SerialCurve curve, SerialHardwareConfiguration configuration) : base(null)
        {
            this.curve = curve;
            this.configuration = configuration;
        }

        public override ExecutableCommand_BottangoSerialAPI GetNextExecutableCommand(SerialCommunicationType type, ICommandConfiguration config, long? timeInMS = null)
        {
            string id = configuration.identifier;
            if (timeInMS != null)
            {
                return new ExecutableCommand_BottangoSerialAPI($"sI,{id},{configuration.GetSignal(curve.GetValueAtTime((long)timeInMS))}");
            }
            return new ExecutableCommand_BottangoSerialAPI($"sC,{id},{curve.StartTime},{curve.durationInMS},{configuration.GetSignal(curve.startValue)},{configuration.GetSignal(curve.endValue)},{(curve.eased ? 1 : 0)}");
        }
    }
}
