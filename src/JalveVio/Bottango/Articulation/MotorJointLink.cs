namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// A joint moved by a motor. Constructing it attaches it to both.
    /// </summary>
    public class MotorJointLink
    {
        public readonly ArticulationJoint articulationJoint;
        public readonly Motor motor;

        public MotorJointLink(ArticulationJoint articulationJoint, Motor motor)
        {
            this.articulationJoint = articulationJoint;
            this.motor = motor;
            articulationJoint.motorLink = this;
            motor.jointLinks.Add(this);
        }
    }
}
