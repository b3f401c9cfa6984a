/*
 * Holds a driven part's signal range, speed and links to movement post-processors, and builds the
 * serial hardware configuration a controller uses for it. SerialCommsManager.AddController keeps
 * that configuration in serialEffector.
 */
using System.Collections.Generic;
using BotTangoSerial;

namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// A part that a controller drives, through its serial effector, by a signal from minSignal to
    /// maxSignal.
    /// </summary>
    public class EffectorPart : Part, IHardwareEffector
    {
        public string identifier;
        public int minSignal = 1000;
        public int maxSignal = 2000;
        public int speed = 100;
        public SerialHardwareConfiguration serialEffector;
        public IMovementPostProcessor postProcessorAsFollower;
        /// <summary>
        /// A part can lead many post-processors but follow only one, held in
        /// postProcessorAsFollower.
        /// </summary>
        public List<IMovementPostProcessor> postProcessorsAsLeader = new List<IMovementPostProcessor>();

        public void RemovePostProcessorAsLeader(IMovementPostProcessor postProcessor)
        {
            postProcessorsAsLeader.Remove(postProcessor);
        }

        public void RemovePostProcessorAsFollower(IMovementPostProcessor postProcessor)
        {
            // Clears the link only when it is this post-processor, so removing another one leaves
            // the current follower link in place.
            if (postProcessorAsFollower == postProcessor)
            {
                postProcessorAsFollower = null;
            }
        }

        /// <summary>
        /// Null while the part is on no controller.
        /// </summary>
        public SerialHardwareConfiguration GetSerialEffector()
        {
            return serialEffector;
        }

        public SerialHardwareConfiguration GenerateSerialHardwareConfiguration(IAnimatableDriverTarget target)
        {
            var configuration = new SerialHardwareConfiguration() { identifier = identifier, minSignal = minSignal, maxSignal = maxSignal, speed = speed };
            // The target must be an AnimatableDriverTarget, since it is cast. With no target the
            // driver's home value is used, or 0 when there is none, and the value goes through
            // GetSignal.
            configuration.startSignal = configuration.GetSignal(target != null ? ((AnimatableDriverTarget)target).value : Driver.homeValue ?? 0);
            return configuration;
        }

        public override Part Clone()
        {
            EffectorPart clone = (EffectorPart)base.Clone();
            // MemberwiseClone copied these references, so the clone would share the original's
            // controller configuration and leader list. Instead it starts on no controller with no
            // links.
            clone.serialEffector = null;
            clone.postProcessorAsFollower = null;
            clone.postProcessorsAsLeader = new List<IMovementPostProcessor>();
            return clone;
        }
    }
}
