using System.Collections.Generic;

namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// Joints that swing under physics, a node each.
    /// </summary>
    public class PhysicsChain
    {
        public List<PhysicsChainNode> nodes = new List<PhysicsChainNode>();

        public void RemoveNodes(List<PhysicsChainNode> nodesToRemove)
        {
            nodes.RemoveAll(nodesToRemove.Contains);
        }
    }
}
