using System.Collections.Generic;

namespace BotTangoSerial
{
    /// <summary>
    /// A motor controller on a serial line, with the serial effectors registered on it.
    /// </summary>
    public class SerialController
    {
        public List<SerialHardwareConfiguration> effectors = new List<SerialHardwareConfiguration>();

        public void RemoveEffector(SerialHardwareConfiguration effector)
        {
            effectors.Remove(effector);
        }
    }
}
