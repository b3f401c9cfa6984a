/*
 * Records that keep what undo needs to reverse duplicating, reselecting, deleting and changing a
 * pose mixer's poses.
 */
using System.Collections.Generic;
using BotTangoSerial;
using JalveVio.Bottango.Controllers;
using JalveVio.Core;

namespace JalveVio.Bottango.Articulation
{
    /// <summary>
    /// The holders of the parts a duplication created.
    /// </summary>
    public record PartsDuplicatedCommandState(List<PartHolder> holders) : ICommandState;

    /// <summary>
    /// Both selections, so the change can be reverted or reapplied.
    /// </summary>
    public record PartSelectionCommandState(List<Part> oldSelection, List<Part> newSelection) : ICommandState;

    /// <summary>
    /// The deleted parts and every reference they had, each with its index where it stood in a list.
    /// </summary>
    public record PartsDeletedCommandState(List<PartHolder> holders, Dictionary<MotorJointLink, int> motorLinksToOriginalIndex,
        Dictionary<EffectorPart, SerialController> controllersMap, Dictionary<BotAnimationTrack, IAnimatable> previousAnimatablesMap,
        Dictionary<PhysicsChain, List<PhysicsChainNode>> physicsChainNodesByChain, Dictionary<IKChain, List<Part>> ikChainsTargetsContainingDeletedPart,
        Dictionary<TargetPose, List<IAnimatableDriverTarget>> poseReferencesToAnimatables,
        Dictionary<PoseBlend, List<(PoseBlend.PoseBlendWeightPoint, int indexInPoseBlend)>> poseReferencesToBlendWeightPoints,
        Dictionary<ILiveControlMap, (ControlScheme, int)> deletedControlMaps, Dictionary<PoseMixer, Dictionary<TargetPose, int>> poseMixerReferences,
        Dictionary<MovementAnimationTrack, int> removedTracks, Dictionary<ControlMap_Movement, int> removedSubmapsWithOriginalIndex,
        Dictionary<ControlMap_Movement, ControlMap_DimensionalMovement> removeMovementMapsAndParents, List<IMovementPostProcessor> postProcessorsToRemove) : ICommandState;

    /// <summary>
    /// Filled as the mixer's poses change: tracks and submaps removed with their former indexes,
    /// and each removed submap's dimensional parent, so each can be put back where it stood.
    /// </summary>
    public record PoseMixerPosesChangedCommandState(PoseMixer poseMixer) : ICommandState
    {
        /// <summary>
        /// Keyed by removed internal track; the value is where it stood in its list.
        /// </summary>
        public readonly Dictionary<MovementAnimationTrack, int> removedInternalTracks = new Dictionary<MovementAnimationTrack, int>();
        public readonly Dictionary<ControlMap_Movement, int> removedSubmapsToIndex = new Dictionary<ControlMap_Movement, int>();
        /// <summary>
        /// Which dimensional map each removed submap belonged to.
        /// </summary>
        public readonly Dictionary<ControlMap_Movement, ControlMap_DimensionalMovement> removedSubmapsToParentDimensional = new Dictionary<ControlMap_Movement, ControlMap_DimensionalMovement>();
    }
}
