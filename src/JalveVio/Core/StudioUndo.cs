/*
 * Records undo steps by appending them to undoStack. Instance searches the scene on every read and
 * gives null when no StudioUndo exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalveVio.Core
{
    public class StudioUndo : MonoBehaviour
    {
        public static StudioUndo Instance => FindObjectOfType<StudioUndo>();

        /// <summary>
        /// Registered steps, newest last.
        /// </summary>
        public readonly List<ICommandState> undoStack = new List<ICommandState>();

        public void RegisterCommandState(ICommandState commandState)
        {
            undoStack.Add(commandState);
        }
    }
}
