namespace BotTangoSerial
{
    /// <summary>
    /// What is to be sent; it hands out the command line for it.
    /// </summary>
    public class CommandIntent
    {
        readonly string raw;

        public CommandIntent(string raw)
        {
            this.raw = raw;
        }

        public virtual ExecutableCommand_BottangoSerialAPI GetNextExecutableCommand(SerialCommunicationType type, ICommandConfiguration config, long? timeInMS = null)
        {
            return new ExecutableCommand_BottangoSerialAPI(raw);
        }
    }
}
