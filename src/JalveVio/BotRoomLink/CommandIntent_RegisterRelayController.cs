using System;
using BotTangoSerial;

namespace JalveVio.BotRoomLink
{
    /// <summary>
    /// Tells a bridge to relay to the peer with the given MAC address: "rR,&lt;MAC in hex&gt;".
    /// </summary>
    public class CommandIntent_RegisterRelayController : CommandIntent
    {
        public CommandIntent_RegisterRelayController(SerialController bridge, SerialController peer, byte[] macAddress) : base("rR," + Convert.ToHexString(macAddress))
        {
        }
    }
}
