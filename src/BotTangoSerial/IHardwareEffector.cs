using JalveVio.Bottango;

namespace BotTangoSerial
{
    public interface IHardwareEffector
    {
        /// <summary>
        /// The start signal comes from the target, or from the home value when the target is null.
        /// </summary>
        SerialHardwareConfiguration GenerateSerialHardwareConfiguration(IAnimatableDriverTarget target);
    }
}
