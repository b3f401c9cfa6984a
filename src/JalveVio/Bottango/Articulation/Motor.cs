/*
 * A driven effector part that can be animated and keeps links to the joints it moves.
 */
using System.Collections.Generic;

namespace JalveVio.Bottango.Articulation
{
    public class Motor : EffectorPart, IAnimatable
    {
        public List<MotorJointLink> jointLinks = new List<MotorJointLink>();

        public void RemoveJointLink(MotorJointLink link)
        {
            jointLinks.Remove(link);
        }

        public AnimatableDriver GetAnimatableDriver()
        {
            return Driver;
        }

        public override Part Clone()
        {
            Motor clone = (Motor)base.Clone();
            // MotorJointLink adds itself to this list, so a shared list would put the clone's
            // links on the original too.
            clone.jointLinks = new List<MotorJointLink>();
            return clone;
        }
    }
}
