using System.Collections.Generic;
using JalveVio.Bottango.Articulation;
using UnityEngine;

namespace JalveVio.Bottango.ArticulationView
{
    /// <summary>
    /// The scene object of a part; a hit on any of its colliders is a hit on the part.
    /// </summary>
    public class PartView : MonoBehaviour
    {
        public Part part;
        public List<Collider> partColliders;
    }
}
