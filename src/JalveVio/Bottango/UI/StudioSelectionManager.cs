/*
 * A scene component that owns the part selection; Instance searches the scene on every read.
 */
using UnityEngine;

namespace JalveVio.Bottango.UI
{
    public class StudioSelectionManager : MonoBehaviour
    {
        public static StudioSelectionManager Instance => FindObjectOfType<StudioSelectionManager>();

        public SelectionSet PartSelectionSet = new SelectionSet();
    }
}
