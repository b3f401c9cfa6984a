/*
 * Links a follower hardware effector to a leader hardware effector.
 */
using BotTangoSerial;

namespace JalveVio.Bottango
{
    public interface IMovementPostProcessor
    {
        IHardwareEffector Leader { get; }
        IHardwareEffector Follower { get; }
    }
}
