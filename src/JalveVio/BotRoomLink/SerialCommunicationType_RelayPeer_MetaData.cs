using BotTangoSerial;
using JalveVio.Bottango;

namespace JalveVio.BotRoomLink
{
    /// <summary>
    /// A relay peer has no line of its own: it is reached through its bridge controller.
    /// </summary>
    public class SerialCommunicationType_RelayPeer_MetaData : SerialCommunicationTypeMetaData
    {
        public SerialController bridgeController;
    }
}
