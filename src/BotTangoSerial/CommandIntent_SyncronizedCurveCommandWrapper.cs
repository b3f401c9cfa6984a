/*
 * Splits a sync wrapper's collected commands into sync lines, one line per call. The same wrapper
 * object is returned each time with a new Raw.
 */
namespace BotTangoSerial
{
    /// <summary>
    /// Hands out the wrapped commands as sync lines of at most MaxLineLength characters, each a whole
    /// "sS,&lt;command&gt;;&lt;command&gt;..." line, then null.
    /// </summary>
    public class CommandIntent_SyncronizedCurveCommandWrapper : CommandIntent
    {
        public const int MaxLineLength = 64;
        public ISyncronizableExecutableCommandBase syncWrapperCommand;
        /// <summary>
        /// Index of the first command not yet sent; it is never reset, so once all commands are
        /// used every later call returns null.
        /// </summary>
        int nextCommand;

        public CommandIntent_SyncronizedCurveCommandWrapper() : base(null)
        {
        }

        public override ExecutableCommand_BottangoSerialAPI GetNextExecutableCommand(SerialCommunicationType type, ICommandConfiguration config, long? timeInMS = null)
        {
            // The cast throws if syncWrapperCommand is any other
            // ISyncronizableExecutableCommandBase.
            var wrapper = (ExecutableCommand_BottangoSerialAPISyncWrapper)syncWrapperCommand;
            if (nextCommand >= wrapper.commands.Count)
            {
                return null;
            }
            string line = "sS," + wrapper.commands[nextCommand++].Raw;
            // With 20-character commands: 3 + 20 = 23, then 23 + 1 + 20 = 44, then 44 + 21 = 65 >
            // 64, so the third command starts the next line. A first command longer than 61 still
            // gets a line of its own.
            while (nextCommand < wrapper.commands.Count && line.Length + 1 + wrapper.commands[nextCommand].Raw.Length <= MaxLineLength)
            {
                line += ";" + wrapper.commands[nextCommand++].Raw;
            }
            // Raw is overwritten on each call, so the caller must send or copy the returned line
            // before asking for the next one.
            wrapper.Raw = line;
            return wrapper;
        }
    }
}
