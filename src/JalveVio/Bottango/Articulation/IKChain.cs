namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// Solves the joints from rootJoint so that TipPoint reaches the chain's target.
    /// </summary>
    public class IKChain : Part
    {
        public ArticulationJoint rootJoint;
        public Structure TipPoint;
    }
}
