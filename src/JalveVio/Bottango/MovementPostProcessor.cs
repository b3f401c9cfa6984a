using BotTangoSerial;
using JalveVio.Bottango.Articulation;

namespace JalveVio.Bottango
{
    /// <summary>
    /// Links a follower effector to a leader's movement. Constructing it attaches it to both.
    /// </summary>
    public class MovementPostProcessor : IMovementPostProcessor
    {
        public IHardwareEffector Leader { get; }
        public IHardwareEffector Follower { get; }

        public MovementPostProcessor(EffectorPart leader, EffectorPart follower)
        {
            Leader = leader;
            Follower = follower;
            leader.postProcessorsAsLeader.Add(this);
            follower.postProcessorAsFollower = this;
        }
    }
}
