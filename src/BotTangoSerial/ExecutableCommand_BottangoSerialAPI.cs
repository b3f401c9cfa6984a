using JalveVio.Bottango;

namespace BotTangoSerial
{
    /// <summary>
    /// One command line. A command flagged for a relay peer is sent through the peer's bridge, so
    /// finalizing it puts the relay prefix and the peer's id in front.
    /// </summary>
    public class ExecutableCommand_BottangoSerialAPI
    {
        public string Raw;
        bool flaggedAsRelayPeer;

        public ExecutableCommand_BottangoSerialAPI(string raw)
        {
            Raw = raw;
        }

        public void FlagAsRelayPeer(SerialController peer, SerialController bridge)
        {
            flaggedAsRelayPeer = peer != null && bridge != null;
        }

        public void SetIDAndFinalizePeerCmd(string prefix, int id, AnimatableDriver controlLoopDriver)
        {
            if (flaggedAsRelayPeer)
            {
                Raw = $"{prefix},{id},{Raw}";
            }
        }
    }
}
