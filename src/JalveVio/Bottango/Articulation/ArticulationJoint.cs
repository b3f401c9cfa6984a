/*
 * A joint part that takes its animatable driver from Part; a clone drops its motor link and
 * physics node.
 */
namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// A joint, moved by the motor its link names.
    /// </summary>
    public class ArticulationJoint : Part, IAnimatable
    {
        public MotorJointLink motorLink;
        public PhysicsChainNode associatedNode;

        public AnimatableDriver GetAnimatableDriver()
        {
            return Driver;
        }

        public override Part Clone()
        {
            ArticulationJoint clone = (ArticulationJoint)base.Clone();
            // The link names the original joint, and the node sits in the original's chain, so the
            // clone starts with neither.
            clone.motorLink = null;
            clone.associatedNode = null;
            return clone;
        }
    }
}
