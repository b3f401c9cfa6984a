using System;

namespace BotTangoSerial
{
    /// <summary>
    /// How a controller drives one effector: its identifier, the signal range that movement 0 to 1
    /// maps onto, its speed and the signal it starts at.
    /// </summary>
    public class SerialHardwareConfiguration
    {
        public string identifier;
        public int minSignal;
        public int maxSignal;
        public int speed;
        public int startSignal;

        public int GetSignal(float movement)
        {
            return (int)Math.Round(minSignal + movement * (maxSignal - minSignal));
        }

        public CommandIntent GetRegisterCommandIntent()
        {
            return new CommandIntent($"rE,{identifier},{minSignal},{maxSignal},{speed},{startSignal}");
        }
    }
}
