/*
 * A timed movement of one driver: a start and a duration in milliseconds, plus the hardware
 * effectors it moves.
 */
using System.Collections.Generic;
using BotTangoSerial;

namespace JalveVio.Bottango.Movement
{
    public interface IMovementCurve
    {
        long GetStartTimeInMS();
        long GetDurrationInMS();
        bool HasHardwareEffectors();
        AnimatableDriver GetAnimatableDriver();
        List<IHardwareEffector> GetHardwareEffectors();
    }
}
