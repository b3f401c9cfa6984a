namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// A joint's place in a physics chain. Constructing it attaches it to both.
    /// </summary>
    public class PhysicsChainNode
    {
        public readonly PhysicsChain parentChain;

        public PhysicsChainNode(PhysicsChain parentChain, ArticulationJoint joint)
        {
            this.parentChain = parentChain;
            parentChain.nodes.Add(this);
            joint.associatedNode = this;
        }
    }
}
