/*
 * Holds the control schemes. Instance searches the scene with FindObjectOfType on every access.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalveVio.Bottango.Controllers
{
    public class ControlSchemeManager : MonoBehaviour
    {
        public static ControlSchemeManager Instance => FindObjectOfType<ControlSchemeManager>();

        public List<ControlScheme> controlSchemes = new List<ControlScheme>();
    }
}
