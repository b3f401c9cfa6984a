/*
 * A named clip with a length in frames, an FPS and a list of tracks. Both queries skip tracks
 * whose animatable is null and read only movement tracks: one samples each track at a time into
 * driver targets, the other gathers all their curves.
 */
using System.Collections.Generic;
using JalveVio.Bottango.Movement;

namespace JalveVio.Bottango
{
    public class BotAnimationClip
    {
        public string name;
        public int durationInFrames;
        public int FPS;
        public List<BotAnimationTrack> animationTracks = new List<BotAnimationTrack>();

        /// <summary>
        /// The tracks that still have an animatable.
        /// </summary>
        public List<BotAnimationTrack> GetValidTracks()
        {
            return animationTracks.FindAll(track => track.animatable != null);
        }

        public List<IAnimatableDriverTarget> GetTargetsForPlaytime(long timeInMS)
        {
            List<IAnimatableDriverTarget> targets = new List<IAnimatableDriverTarget>();
            foreach (var track in GetValidTracks())
            {
                if (track is MovementAnimationTrack movementTrack)
                {
                    // One target per movement track, for that track's driver at the value the
                    // track has at timeInMS. Other track types add nothing.
                    targets.Add(new AnimatableDriverTarget(track.GetAnimatableDriver(), movementTrack.GetValueAtTime(timeInMS)));
                }
            }
            return targets;
        }

        public List<IMovementCurve> GetAllCurvesSync()
        {
            List<IMovementCurve> curves = new List<IMovementCurve>();
            foreach (var track in GetValidTracks())
            {
                if (track is MovementAnimationTrack movementTrack)
                {
                    // Curves are appended track by track, each in its track's order, so the result
                    // is not sorted by time across tracks.
                    curves.AddRange(movementTrack.curves);
                }
            }
            return curves;
        }
    }
}
