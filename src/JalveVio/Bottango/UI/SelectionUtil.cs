/*
 * Upcasts each part into a new list of selectables, in the same order, ready for
 * SelectionSet.SetSelection.
 */
using System.Collections.Generic;
using JalveVio.Bottango.Articulation;

namespace JalveVio.Bottango.UI
{
    public static class SelectionUtil
    {
        public static List<ISelectable> PartsToSelectables(List<Part> parts)
        {
            return parts.ConvertAll(part => (ISelectable)part);
        }
    }
}
