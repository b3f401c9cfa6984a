/*
 * Holds inspector-assigned references, namely a model parent, a handle proxy, a material, one
 * prefab per kind of part model, a highlight profile and three layer numbers, on a MonoBehaviour
 * that other code reads; it has no behaviour of its own.
 */
using UnityEngine;
using HighlightPlus;


namespace JalveVio.Bottango.Articulation
{
    public class PartSerializationDepot : MonoBehaviour
    {
        [SerializeField]
        public GameObject modelParent;
        [SerializeField]
        public GameObject handleProxy;
        [SerializeField]
        public Material mat;
        [SerializeField]
        public GameObject servoModelPrefab;
        [SerializeField]
        public GameObject stepperModelPrefab;
        [SerializeField]
        public GameObject customMotorModelPrefab;
        [SerializeField]
        public GameObject dynamixelModelPrefab;
        [SerializeField]
        public GameObject jointModelPrefab;
        [SerializeField]
        public GameObject eventModelPrefab;
        [SerializeField]
        public GameObject poseBlendModelPrefab;
        [SerializeField]
        public GameObject ikTargetPrefab;
        [SerializeField]
        public GameObject targetPosePrefab;
        [SerializeField]
        public GameObject poseMixerModelPrefab;
        [SerializeField]
        public GameObject referenceMediaModelPrefab;
        [SerializeField]
        public HighlightProfile highlightProfile;
        /// <summary>
        /// Unity layer indices in the range 0 to 31, the values GameObject.layer accepts.
        /// </summary>
        [SerializeField]
        public int normalLayer;
        [SerializeField]
        public int priorityLayer;
        [SerializeField]
        public int invisibleLayer;
    }
}
