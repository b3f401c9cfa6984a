/*
 * Keeps each connected serial controller together with its editor metadata. Adding a controller
 * builds a fresh hardware configuration for each effector in the metadata and gives it to the
 * controller. After that, lookups go from an effector to its controller and from a controller to
 * its metadata.
 */
using System.Collections.Generic;
using BotTangoSerial;
using JalveVio.Bottango.Articulation;
using UnityEngine;

namespace JalveVio.Bottango
{
    public class SerialCommsManager : MonoBehaviour
    {
        public static SerialCommsManager Instance => FindObjectOfType<SerialCommsManager>();

        public Dictionary<SerialController, SerialControllerMetaData> controllers = new Dictionary<SerialController, SerialControllerMetaData>();

        /// <summary>
        /// Registers each of the metadata's effectors on the controller as its serial effector.
        /// </summary>
        public void AddController(SerialController controller, SerialControllerMetaData metaData)
        {
            // Dictionary.Add throws for a controller that was already added, before any effector
            // is configured.
            controllers.Add(controller, metaData);
            // The foreach casts each listed effector to EffectorPart, so every effector in the
            // metadata must be one.
            foreach (EffectorPart effector in metaData.effectors)
            {
                // A null target makes the start signal come from the driver's home value. The same
                // configuration object is kept on the part and in the controller's list.
                effector.serialEffector = effector.GenerateSerialHardwareConfiguration(null);
                controller.effectors.Add(effector.serialEffector);
            }
        }

        public SerialController GetControllerForHardwareEffector(IHardwareEffector effector)
        {
            foreach (var controllerAndMetaData in controllers)
            {
                // The first controller whose metadata lists the effector is returned, or null
                // after the loop when none does.
                if (controllerAndMetaData.Value.effectors.Contains(effector))
                {
                    return controllerAndMetaData.Key;
                }
            }
            return null;
        }

        public SerialControllerMetaData GetMetaDataForController(SerialController controller)
        {
            // The indexer throws KeyNotFoundException for a controller that was never added.
            return controllers[controller];
        }
    }
}
