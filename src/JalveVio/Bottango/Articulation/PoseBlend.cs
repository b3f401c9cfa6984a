/*
 * An animatable part that keeps weight points, each placing a target pose at a 2D position.
 * Lookups and deletions go by pose.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// Blends between poses placed as weight points.
    /// </summary>
    public class PoseBlend : Part, IAnimatable
    {
        public class PoseBlendWeightPoint
        {
            public TargetPose targetPose;
            public Vector2 position;

            public PoseBlendWeightPoint(TargetPose targetPose, Vector2 position)
            {
                this.targetPose = targetPose;
                this.position = position;
            }
        }

        public List<PoseBlendWeightPoint> weightPoints = new List<PoseBlendWeightPoint>();

        public PoseBlendWeightPoint GetBlendWeightPointForPose(TargetPose targetPose)
        {
            // Null when no point holds the pose. When several do, the first is returned.
            return weightPoints.Find(weightPoint => weightPoint.targetPose == targetPose);
        }

        public void DeletePoses(List<TargetPose> targetPoses)
        {
            // Removes every point whose pose is listed. Listed poses that have no point are
            // ignored.
            weightPoints.RemoveAll(weightPoint => targetPoses.Contains(weightPoint.targetPose));
        }

        public AnimatableDriver GetAnimatableDriver()
        {
            return Driver;
        }
    }
}
