using System.Collections.Generic;
using System.Linq;
using JalveVio.Bottango.Controllers;

namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// Mixes its poses, each weighted by an internal track of the clips and a submap of its control
    /// map (submaps in the order of the poses).
    /// </summary>
    public class PoseMixer : Part, IAnimatable
    {
        public List<TargetPose> targetPoses = new List<TargetPose>();

        /// <summary>
        /// With removeTracksAndSubmaps, the poses' internal tracks and submaps go too, each recorded
        /// with its index in the command state.
        /// </summary>
        public void DeletePoses(List<TargetPose> poses, bool removeTracksAndSubmaps, PoseMixerPosesChangedCommandState commandState)
        {
            foreach (TargetPose pose in poses)
            {
                int index = targetPoses.IndexOf(pose);
                if (index < 0)
                {
                    continue;
                }
                if (removeTracksAndSubmaps)
                {
                    foreach (BotAnimationClip clip in AnimationManager.Instance.animationClips)
                    {
                        foreach (MovementAnimationTrack track in clip.animationTracks.OfType<MovementAnimationTrack>().Where(track => track.animatable == this && track.targetPose == pose).ToList())
                        {
                            commandState.removedInternalTracks.Add(track, clip.animationTracks.IndexOf(track));
                            clip.animationTracks.Remove(track);
                        }
                    }
                    foreach (ControlScheme scheme in ControlSchemeManager.Instance.controlSchemes)
                    {
                        if (scheme.GetControlMapForAnimatable(this) is ControlMap_DimensionalMovement controlMap && index < controlMap.submaps.Count)
                        {
                            commandState.removedSubmapsToIndex.Add(controlMap.submaps[index], index);
                            commandState.removedSubmapsToParentDimensional.Add(controlMap.submaps[index], controlMap);
                            controlMap.submaps.RemoveAt(index);
                        }
                    }
                }
                targetPoses.RemoveAt(index);
            }
        }

        public AnimatableDriver GetAnimatableDriver()
        {
            return Driver;
        }

        public override Part Clone()
        {
            PoseMixer clone = (PoseMixer)base.Clone();
            clone.targetPoses = new List<TargetPose>(targetPoses);
            return clone;
        }
    }
}
