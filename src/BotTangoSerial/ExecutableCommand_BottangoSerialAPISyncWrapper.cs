using System.Collections.Generic;

namespace BotTangoSerial
{
    /// <summary>
    /// Commands that must start together, sent as sync lines. postSplitRaw is the line its intent
    /// handed out last.
    /// </summary>
    public class ExecutableCommand_BottangoSerialAPISyncWrapper : ExecutableCommand_BottangoSerialAPI, ISyncronizableExecutableCommandBase
    {
        public readonly string name;
        public readonly List<ExecutableCommand_BottangoSerialAPI> commands = new List<ExecutableCommand_BottangoSerialAPI>();
        public string postSplitRaw => Raw;

        public ExecutableCommand_BottangoSerialAPISyncWrapper(string name, CommandIntent_SyncronizedCurveCommandWrapper intent) : base("")
        {
            this.name = name;
        }

        public void AddCommand(ExecutableCommand_BottangoSerialAPI command)
        {
            commands.Add(command);
        }
    }
}
