using System.Collections.Generic;
using BotTangoSerial;
using JalveVio.BotRoomLink;

namespace JalveVio.Bottango
{
    /// <summary>
    /// The editor's settings for one controller: its name, how it is reached, the effectors it
    /// drives and how curves are streamed to it.
    /// </summary>
    public class SerialControllerMetaData
    {
        public string Name;
        public SerialCommunicationTypeMetaData communicationTypeMetaData = new SerialCommunicationTypeMetaData();
        public List<IHardwareEffector> effectors = new List<IHardwareEffector>();
        public BTO_STREAMING_STRATEGY streamingStrategy = BTO_STREAMING_STRATEGY.CURVES;
        public int instantOnlyTargetHz = 50;

        public bool IsRelayPeer()
        {
            return communicationTypeMetaData is SerialCommunicationType_RelayPeer_MetaData;
        }

        /// <summary>
        /// A bridge is a controller that some relay peer names as its bridge.
        /// </summary>
        public bool IsRelayBridge()
        {
            foreach (var metaData in SerialCommsManager.Instance.controllers.Values)
            {
                if (metaData.GetBridgeController() != null && SerialCommsManager.Instance.GetMetaDataForController(metaData.GetBridgeController()) == this)
                {
                    return true;
                }
            }
            return false;
        }

        public SerialController GetBridgeController()
        {
            return (communicationTypeMetaData as SerialCommunicationType_RelayPeer_MetaData)?.bridgeController;
        }

        public ICommandConfiguration GenerateCommandConfiguration(SerialController controller)
        {
            return new CommandConfiguration_BottangoSerialAPI() { DriverCurveStrategy = streamingStrategy, InstantOnlyTargetHz = instantOnlyTargetHz };
        }

        public void RemoveEffector(IHardwareEffector effector)
        {
            effectors.Remove(effector);
        }
    }
}
