using System.Collections.Generic;
using JalveVio.Bottango.ArticulationView;
using UnityEngine;

namespace JalveVio.Bottango.Articulation
{
    public class PartSpawner : MonoBehaviour
    {
        public static PartSpawner Instance => FindObjectOfType<PartSpawner>();

        /// <summary>
        /// Gives each held part a view under its parent's view (or partSpawn) at its sibling index
        /// and home local pose, children under it, and registers the parts.
        /// </summary>
        public void Restore(List<PartHolder> holders)
        {
            foreach (PartHolder holder in holders)
            {
                Restore(holder, holder.parent == null ? PartDepot.Instance.partSpawn : holder.parent.partView.transform);
            }
        }

        void Restore(PartHolder holder, Transform parent)
        {
            PartView view = new GameObject(holder.part.Name).AddComponent<PartView>();
            view.part = holder.part;
            holder.part.partView = view;
            view.transform.SetParent(parent, false);
            if (holder.siblingIndex >= 0)
            {
                view.transform.SetSiblingIndex(holder.siblingIndex);
            }
            view.transform.localPosition = holder.part.homeLocalPosition;
            view.transform.localRotation = holder.part.homeLocalRotation;
            PartDepot.Instance.Register(holder.part);
            foreach (PartHolder child in holder.children)
            {
                Restore(child, view.transform);
            }
        }
    }
}
