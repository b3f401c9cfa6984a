/*
 * Lets a group of commands be collected together and flagged as one for sending through a relay
 * peer's bridge.
 */
namespace BotTangoSerial
{
    public interface ISyncronizableExecutableCommandBase
    {
        void FlagAsRelayPeer(SerialController peer, SerialController bridge);
        void AddCommand(ExecutableCommand_BottangoSerialAPI command);
    }
}
