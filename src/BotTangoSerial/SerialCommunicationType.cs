/*
 * The ways a controller can be reached; Serial is the only member.
 */
namespace BotTangoSerial
{
    public enum SerialCommunicationType
    {
        Serial
    }
}
