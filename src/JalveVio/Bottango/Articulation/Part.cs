using JalveVio.Bottango.ArticulationView;
using JalveVio.Bottango.UI;
using UnityEngine;

namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// One part of a robot; partView is its object in the scene. Jogging to home puts the view at
    /// the home local pose.
    /// </summary>
    public class Part : ISelectable
    {
        public string Name;
        public PartView partView;
        public Vector3 homeLocalPosition;
        public Quaternion homeLocalRotation = Quaternion.identity;
        AnimatableDriver driver;

        /// <summary>
        /// The driver of a part that is IAnimatable, made on first use.
        /// </summary>
        protected AnimatableDriver Driver => driver ??= new AnimatableDriver((IAnimatable)this);

        public void SetHomeLocalPosition(Vector3 position, bool moveToHome)
        {
            homeLocalPosition = position;
            if (moveToHome)
            {
                partView.transform.localPosition = position;
            }
        }

        public void SetHomeLocalRotation(Quaternion rotation, bool moveToHome)
        {
            homeLocalRotation = rotation;
            if (moveToHome)
            {
                partView.transform.localRotation = rotation;
            }
        }

        /// <summary>
        /// A copy with no view. An animatable copy gets its own driver at the same values; links to
        /// other parts are left to the caller to remap.
        /// </summary>
        public virtual Part Clone()
        {
            Part clone = (Part)MemberwiseClone();
            clone.partView = null;
            if (driver != null)
            {
                clone.driver = new AnimatableDriver((IAnimatable)clone) { value = driver.value, homeValue = driver.homeValue };
            }
            return clone;
        }
    }
}
