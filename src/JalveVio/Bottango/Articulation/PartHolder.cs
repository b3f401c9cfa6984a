using System.Collections.Generic;

namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// A part with its place in the hierarchy (parent part, sibling index) and its child parts, so it
    /// can be spawned again by PartSpawner.Restore. A part with no view goes last under partSpawn.
    /// </summary>
    public class PartHolder
    {
        public Part part;
        public readonly Part parent;
        public readonly int siblingIndex = -1;
        public readonly List<PartHolder> children = new List<PartHolder>();

        public PartHolder(Part part)
        {
            this.part = part;
            if (part.partView != null)
            {
                parent = PartDepot.Instance.GetPartParent(part);
                siblingIndex = PartDepot.Instance.GetPartSiblingIndex(part);
                foreach (Part child in PartDepot.Instance.GetAllChildParts(part))
                {
                    children.Add(new PartHolder(child));
                }
            }
        }

        public List<Part> GetAllChildParts()
        {
            List<Part> childParts = new List<Part>();
            foreach (PartHolder child in children)
            {
                childParts.Add(child.part);
                childParts.AddRange(child.GetAllChildParts());
            }
            return childParts;
        }

        /// <summary>
        /// Swaps the held part, and with includeChildren the child parts, for clones; adds each
        /// original and its clone to originalToClone (a new map when null) and returns it.
        /// </summary>
        public Dictionary<Part, Part> ConvertToClone(Dictionary<Part, Part> originalToClone, bool includeChildren)
        {
            originalToClone ??= new Dictionary<Part, Part>();
            Part clone = part.Clone();
            originalToClone.Add(part, clone);
            part = clone;
            if (includeChildren)
            {
                foreach (PartHolder child in children)
                {
                    child.ConvertToClone(originalToClone, true);
                }
            }
            return originalToClone;
        }
    }
}
