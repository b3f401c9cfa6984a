/*
 * Keeps a registry of Part objects and answers hierarchy questions by walking the Unity transform
 * tree under partSpawn, mapping GameObjects back to Parts through GetPart each time, so parent and
 * child relations are never stored but always read from the transforms. The registry list is
 * filled by Register and shrunk by DeleteParts and Clear. Duplication clones the top-level
 * selected parts through PartHolder, restores them with PartSpawner, then rewires motor links, IK
 * chain ends, target poses and pose blends in the clones. Deletion strips every reference other
 * systems hold to the doomed parts, records each one with its index for undo, and then destroys
 * the GameObjects. GetJogToHomeParams gathers home targets for jogging.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JalveVio.Bottango.ArticulationView;
using ColorPalette = JalveVio.Bottango.UI.ColorPalette;
using JalveVio.Bottango.UI;
using JalveVio.Core;
using JalveVio.Core.Events;
using JalveVio.Bottango.Controllers;

namespace JalveVio.Bottango.Articulation
{
    public class PartDepot : MonoBehaviour
    {
        static PartDepot _instance;
        /// <summary>
        /// Lazily found with FindObjectOfType and cached once found; while no PartDepot exists in
        /// the scene this returns null and searches again on the next access.
        /// </summary>
        public static PartDepot Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<PartDepot>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Root transform for the scene's parts: its direct children that carry a PartView are the
        /// top-level parts, and ReparentPart with a null parent moves a part back under it.
        /// </summary>
        public Transform partSpawn;
        /// <summary>
        /// Registry that GetPart, GetParts and GetAllParts search; a Part whose view is in the
        /// scene but was never registered is invisible to all of them.
        /// </summary>
        List<Part> parts = new List<Part>();
        public void Register(Part part)
        {
            // Ignores repeat calls, so each Part appears in the registry at most once.
            if (!parts.Contains(part))
            {
                parts.Add(part);
            }
        }

        /// <summary>
        /// Reads only the direct children of partSpawn, in sibling order, and does not consult the
        /// registry; children without a PartView are skipped.
        /// </summary>
        public List<Part> GetTopLevelParts()
        {
            List<Part> topLevelParts = new List<Part>();
            for (int i = 0; i < partSpawn.childCount; i++)
            {
                PartView child = partSpawn.GetChild(i).GetComponent<PartView>();
                if (child != null)
                {
                    topLevelParts.Add(child.part);
                }
            }
            return topLevelParts;
        }

        /// <summary>
        /// Linear search in registration order that matches the part's own view object first and
        /// then any of its colliders' objects, so a hit on a collider child resolves to the owning
        /// part; returns null when nothing matches.
        /// </summary>
        public Part GetPart(GameObject gameObject)
        {
            foreach(Part part in parts)
            {
                if(part.partView.gameObject == gameObject)
                {
                    return part;
                }
                else if(part.partView.partColliders != null)
                {
                    foreach (Collider col in part.partView.partColliders)
                    {
                        if (col.gameObject == gameObject)
                        {
                            return part;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches by runtime type, so subclasses of T are included; the result is a new list,
        /// which lets callers such as DeleteParts change the registry while looping over it.
        /// </summary>
        public List<T> GetParts<T>() where T : Part
        {
            List<T> subset = new List<T>();
            foreach (Part part in parts)
            {
                if(part is T)
                {
                    subset.Add(part as T);
                }
            }
            return subset;
        }

        /// <summary>
        /// Same filter as GetParts, but the result is typed as List&lt;Part&gt; so it can be passed
        /// where a plain part list is expected.
        /// </summary>
        public List<Part> GetPartsOfTypeAsParts<T>() where T : Part
        {
            List<Part> subset = new List<Part>();
            foreach (Part part in parts)
            {
                if (part is T)
                {
                    subset.Add(part);
                }
            }
            return subset;
        }


        #region ceanup
        public void Clear()
        {
            foreach (Part part in GetTopLevelParts())
            {
                // Destroying a top-level view also destroys its child transforms, so only the
                // top-level objects are destroyed here; Destroy itself takes effect at the end of
                // the frame.
                Destroy(part.partView.gameObject);
            }
            // The registry is replaced rather than pruned, which drops every part, including ones
            // not under partSpawn.
            parts = new List<Part>();
        }
        #endregion
        #region get parent/child functions
        /// <summary>
        /// Depth-first, parent before its own subtree: for A with children B (which has child C)
        /// and D, the result is [B, C, D]. A child transform that maps to no registered Part is
        /// skipped together with everything beneath it, because recursion only continues from found
        /// parts.
        /// </summary>
        public List<Part> GetAllChildPartsRecursive(Part part)
        {
            List<Part> childParts = new List<Part>();

            for (int i = 0; i < part.partView.gameObject.transform.childCount; i++)
            {
                Part childPart = GetPart(part.partView.transform.GetChild(i).gameObject);
                if (childPart != null)
                {
                    childParts.Add(childPart);
                    childParts.AddRange(GetAllChildPartsRecursive(childPart));
                }
            }

            return childParts;
        }

        /// <summary>
        /// Direct children only; non-part child transforms are skipped and their subtrees are not
        /// searched.
        /// </summary>
        public List<Part> GetAllChildParts(Part part)
        {
            List<Part> childParts = new List<Part>();

            for (int i = 0; i < part.partView.gameObject.transform.childCount; i++)
            {
                Part childPart = GetPart(part.partView.transform.GetChild(i).gameObject);
                if (childPart != null)
                {
                    childParts.Add(childPart);
                }
            }
            return childParts;
        }

        /// <summary>
        /// Resolves the parent transform through GetPart; a top-level part's parent is partSpawn,
        /// which gives null as long as partSpawn's object is no part's view or collider.
        /// </summary>
        public Part GetPartParent(Part part)
        {
            if(part.partView.transform.parent != null)
            {
                return GetPart(part.partView.transform.parent.gameObject);
            }
            return null;
        }

        /// <summary>
        /// Walks upward one parent at a time and returns the nearest ancestor of type T, never the
        /// part itself; for P under M under R where only R is a T, the loop checks M, then R, and
        /// returns R. Reaching the top without a match returns null.
        /// </summary>
        public T GetNearestPartParentOfType<T>(Part part) where T: Part
        {
            Part parent = part;

            do
            {
                Part nextParent = GetPartParent(parent);
                if (nextParent != null && nextParent is T)
                {
                    return nextParent as T;
                }
                else
                {
                    parent = nextParent;
                }
            }
            while (parent != null);
            return null;
        }

        /// <summary>
        /// Inserting at index 0 puts the top-most ancestor first: for P under M under R the result
        /// is [R, M]. The part itself is not included, and a top-level part gives an empty list.
        /// </summary>
        public List<Part> GetAllParentsInDecendingOrderOfPart(Part part)
        {
            List<Part> parensOfPart = new();

            Part parent = GetPartParent(part);
            while(parent != null)
            {
                parensOfPart.Insert(0, parent);
                parent = GetPartParent(parent);
            }

            return parensOfPart;
        }

        /// <summary>
        /// Same list reversed, nearest parent first: for P under M under R the result is [M, R].
        /// </summary>
        public List<Part> GetAllParentsInAscendingOrderOfPart(Part part)
        {
            List<Part> parensOfPart = GetAllParentsInDecendingOrderOfPart(part);
            parensOfPart.Reverse();

            return parensOfPart;
        }

        public int GetPartSiblingIndex(Part part)
        {
            // The index counts every child of the parent transform, including non-part objects.
            return part.partView.transform.GetSiblingIndex();
        }

        /// <summary>
        /// Returns the parent shared by every part in the group, or null if they differ. Null is
        /// also the result for an empty list and for a group that sits directly under partSpawn.
        /// </summary>
        public Part GetSharedParent(List<Part> parts)
        {
            if(parts.Count == 0)
            {
                return null;
            }
            else
            {
                // Reducing to top-level parts first means selecting a part together with its own
                // child counts as one group: selecting P and its child C yields [P], so P's parent
                // is returned rather than null.
                List<Part> partsInGroup = Instance.GetAllTopLevelPartsFromListOfParts(parts);
                Part parentToMatch = Instance.GetPartParent(partsInGroup[0]);
                foreach(Part part in partsInGroup)
                {
                    if (Instance.GetPartParent(part) != parentToMatch) return null;
                }
                return parentToMatch;
            }
        }

        /// <summary>
        /// Keeps only the parts that have no ancestor in the same list, and works in either input
        /// order. For [C, P, Q] with C a child of P: C is added, then P removes it from the result
        /// and marks it found, and Q is added, giving [P, Q]. For [P, C], C is marked found while P
        /// is processed, so it is never added. A part listed twice with no listed ancestor is added
        /// twice.
        /// </summary>
        public List<Part> GetAllTopLevelPartsFromListOfParts(List<Part> parts)
        {
            List<Part> topLevelParts = new List<Part>();
            List<Part> foundPartsInList = new List<Part>();
            foreach (Part selectedPart in parts)
            {
                // Every listed part's whole subtree is scanned, so cost grows with list size times
                // subtree size.
                List<Part> children = Instance.GetAllChildPartsRecursive(selectedPart);
                foreach(Part child in children)
                {
                    if (topLevelParts.Contains(child))
                    {
                        topLevelParts.Remove(child);
                    }
                    if(parts.Contains(child) && !foundPartsInList.Contains(child))
                    {
                        foundPartsInList.Add(child);
                    }
                }
                if (!foundPartsInList.Contains(selectedPart)) topLevelParts.Add(selectedPart);
            }
            return topLevelParts;
        }

        #endregion


        #region get part functions

        private List<Part> GetAllSelectedParts()
        {
            List<Part> selectedParts = new List<Part>();
            // Each selectable is converted with as, so any selectable that is not a Part becomes a
            // null entry in the result.
            foreach (ISelectable selectable in StudioSelectionManager.Instance.PartSelectionSet.CurrentSelection)
            {
                selectedParts.Add(selectable as Part);
            }

            return selectedParts;
        }

        /// <summary>
        /// Returns a copy, so callers can modify it or delete parts while iterating without
        /// touching the registry.
        /// </summary>
        public List<Part> GetAllParts()
        {
            var returnList = new List<Part>();
            returnList.AddRange(parts);
            return returnList;
        }

        public List<IAnimatable> GetAllAnimatables()
        {
            List<IAnimatable> animatables = new List<IAnimatable>();
            foreach (Part part in GetAllParts())
            {
                if(part is IAnimatable)
                {
                    animatables.Add(part as IAnimatable);
                }
            }
            return animatables;
        }

        //gets the first animatable that includes the input animatable in its subanimatables
        public IAnimatable GetRootParentAnimatable(IAnimatable child, bool returnSelfIfNoParent)
        {
            foreach (IAnimatable animatable in GetAllAnimatables())
            {
                // Searches in registry order and returns the first match; the flags passed to
                // GetAllSubAnimatables differ from those GetJogToHomeParams uses.
                if (animatable.GetAnimatableDriver().GetAllSubAnimatables(false, false).Contains(child))
                {
                    return animatable;
                }
            }
            if (returnSelfIfNoParent) return child;
            return null;
        }

        #endregion

        #region instantiate and destroy parts
        public void HandleDuplicateSelectedParts()
        {
            // Only the top-level selected parts are cloned; each holder takes its children with
            // it, so selecting a parent and its child still yields a single copy of the child.
            List<Part> selectedParts = GetAllSelectedParts();
            List<Part> topLevelParts = GetAllTopLevelPartsFromListOfParts(selectedParts);

            // Maps each original part to its clone across every holder; Dictionary.Add throws if
            // the same original appears in two holders' maps.
            Dictionary<Part, Part> inputOutputRemapDictionary = new Dictionary<Part, Part>();

            List<PartHolder> holders = new List<PartHolder>();

            foreach (var topLevelPart in topLevelParts)
            {
                PartHolder partHolder = new PartHolder(topLevelPart);
                //create our dupes and register those dupes as new parts, forget about the old ones
                var dublicateRemapDictionary = partHolder.ConvertToClone(null, true);
                foreach (Part key in dublicateRemapDictionary.Keys)
                {
                    inputOutputRemapDictionary.Add(key, dublicateRemapDictionary[key]);
                }
                holders.Add(partHolder);
            }
            // The clones are restored first; the relinking passes that follow run in a fixed
            // order, and the pose blend pass looks up cloned target poses in the map built above.
            PartSpawner.Instance.Restore(holders);


            //then repair the object references
            foreach (Part key in inputOutputRemapDictionary.Keys)
            {
                //if this is the dupe of an ArticulationJoint who's motor is also a dupe, remap that reference. Otherwise reference the original motor as normal
                if (key is ArticulationJoint)
                {
                    MotorJointLink originalLink = (key as ArticulationJoint).motorLink;
                    if(originalLink != null)
                    {
                        
                        Motor originalMotor = originalLink.motor;
                        Motor motorToReferenceInLink = originalMotor;
                        if (inputOutputRemapDictionary.ContainsKey(originalMotor))
                        {
                            motorToReferenceInLink = inputOutputRemapDictionary[originalMotor] as Motor;
                        }
                        // Constructing the link is what attaches it: duplicating joint J alone
                        // gives J' linked to the original motor M, while duplicating J and M
                        // together gives J' linked to M'.
                        new MotorJointLink(inputOutputRemapDictionary[key] as ArticulationJoint, motorToReferenceInLink);//create motor link to new dupe chain
                    }
                }
            }
            foreach (Part key in inputOutputRemapDictionary.Keys)
            {
                //if this is the dupe of an IKChain, we want to remap these references
                if (key is IKChain)
                {
                    ArticulationJoint root = (key as IKChain).rootJoint;
                    // The original's references are read and the clone's are reassigned, so the
                    // original IKChain keeps pointing at the original parts.
                    if (root != null && inputOutputRemapDictionary.ContainsKey(root)) (inputOutputRemapDictionary[key] as IKChain).rootJoint = inputOutputRemapDictionary[root] as ArticulationJoint;
                    Structure tip = (key as IKChain).TipPoint;
                    // A clone's root or tip is reassigned only when that part was duplicated as
                    // well; otherwise it stays as ConvertToClone left it.
                    if (tip != null && inputOutputRemapDictionary.ContainsKey(tip)) (inputOutputRemapDictionary[key] as IKChain).TipPoint = inputOutputRemapDictionary[tip] as Structure;
                }
            }
            foreach (Part key in inputOutputRemapDictionary.Keys)
            {
                //if this is the dupe are children of a TargetPose
                if (key is TargetPose && inputOutputRemapDictionary[key] is TargetPose)
                {
                    (inputOutputRemapDictionary[key] as TargetPose).RemapAnimatablesAfterClone(inputOutputRemapDictionary);
                }
            }
            foreach (Part key in inputOutputRemapDictionary.Keys)
            {
                //if this is the dupe are children of a PoseBlend
                if (key is PoseBlend)
                {
                    PoseBlend originalPoseBlend = key as PoseBlend;
                    //don't remap reverse references we don't know about
                    if (originalPoseBlend != null && inputOutputRemapDictionary[originalPoseBlend] is PoseBlend)
                    {
                        List<PoseBlend.PoseBlendWeightPoint> newListToSet = new List<PoseBlend.PoseBlendWeightPoint>();
                        // The clone's weight points are rebuilt from the original's. A point
                        // survives only if its target pose was duplicated too: a blend over poses
                        // A and B with only A duplicated gets a single point for A' at A's
                        // position.
                        foreach (PoseBlend.PoseBlendWeightPoint blendWeightPoint in originalPoseBlend.weightPoints)
                        {
                            Vector2 weightPointPosition = blendWeightPoint.position;
                            TargetPose targetPose = null;
                            // Scans every key for each weight point, so this pass grows with the
                            // number of weight points times the map size.
                            foreach (var subKey in inputOutputRemapDictionary.Keys)
                            {
                                if (subKey is TargetPose && subKey == blendWeightPoint.targetPose && inputOutputRemapDictionary[subKey] is TargetPose)
                                {
                                    targetPose = inputOutputRemapDictionary[subKey] as TargetPose;
                                }
                            }
                            //only if we can properly link new data, clean previously removed references
                            if (targetPose != null)
                            {
                                newListToSet.Add(new PoseBlend.PoseBlendWeightPoint(targetPose, weightPointPosition));
                            }
                        }
                        (inputOutputRemapDictionary[originalPoseBlend] as PoseBlend).weightPoints = newListToSet;
                        // One added event is sent per kept point, in the new list's order and with
                        // its index in that list.
                        for (int i = 0; i < newListToSet.Count; i++)
                        {
                            EventsManager.Instance.SendEvent(new UIEvent_PoseBlendTargetPoseAdded(inputOutputRemapDictionary[originalPoseBlend] as PoseBlend, newListToSet[i], i));
                        }
                    }
                }
            }
            //for the selection
            List<Part> oldParts = Instance.GetAllSelectedParts();

            //for the undo/redo
            List<Part> newParts = new List<Part>();
            foreach (PartHolder holder in holders)
            {
                newParts.Add(holder.part);
            }
            // The selection moves to the clones' roots only, matching the holders restored above.
            StudioSelectionManager.Instance.PartSelectionSet.SetSelection(SelectionUtil.PartsToSelectables(newParts));

            //handle undo/redo
            PartsDuplicatedCommandState partsDuplicatedCommandState = new PartsDuplicatedCommandState(holders);
            PartSelectionCommandState commandState = new PartSelectionCommandState(oldParts, newParts);

            List<ICommandState> multiCommandList = new List<ICommandState>() { partsDuplicatedCommandState, commandState };

            // Duplication and selection change are wrapped in one command, so a single undo
            // reverts both.
            StudioUndo.Instance.RegisterCommandState(new MultipleCommandWrapper(multiCommandList, "Parts Duplicated"));
        }

        /// <summary>
        /// Flattens the holders into roots plus children and passes them to the list overload,
        /// which builds its own holders from the top-level parts; those new holders are the ones
        /// recorded for undo.
        /// </summary>
        public void DeleteParts(List<PartHolder> holders, bool undoable)
        {
            List<Part> partFullList = new List<Part>();
            foreach (PartHolder holder in holders)
            {
                partFullList.Add(holder.part);
                partFullList.AddRange(holder.GetAllChildParts());
            }

            DeleteParts(partFullList, undoable);
        }

        public void DeleteParts(List<Part> partsToDelete, bool undoable)
        {
            // Holders are created only for top-level parts; each holder covers that part's
            // descendants.
            List<Part> topLevelParts = GetAllTopLevelPartsFromListOfParts(partsToDelete);

            List<PartHolder> holders = new List<PartHolder>();
            foreach (Part part in topLevelParts)
            {
                holders.Add(new PartHolder(part));
            }

            // The dictionaries below record each reference that is cut, usually together with its
            // original index or owner, and all of them are handed to PartsDeletedCommandState for
            // undo.
            Dictionary<MotorJointLink, int> motorLinksToOriginalIndex = new Dictionary<MotorJointLink, int>();
            Dictionary<EffectorPart, BotTangoSerial.SerialController> controllersMap = new Dictionary<EffectorPart, BotTangoSerial.SerialController>();
            Dictionary<PhysicsChain, List<PhysicsChainNode>> physicsChainNodesByChain = new Dictionary<PhysicsChain, List<PhysicsChainNode>>();
            Dictionary<IKChain, List<Part>> ikChainsTargetsContainingDeletedPart = new Dictionary<IKChain, List<Part>>();
            Dictionary<TargetPose, List<IAnimatableDriverTarget>> poseReferencesToAnimatables = new Dictionary<TargetPose, List<IAnimatableDriverTarget>>();
            Dictionary<ILiveControlMap, (ControlScheme, int)> deletedControlMaps = new Dictionary<ILiveControlMap, (ControlScheme, int)>();
            Dictionary<PoseBlend, List<(PoseBlend.PoseBlendWeightPoint, int indexInPoseBlend)>> poseReferencesToBlendWeightPoints = new Dictionary<PoseBlend, List<(PoseBlend.PoseBlendWeightPoint, int indexInPoseBlend)>>();
            Dictionary<PoseMixer, Dictionary<TargetPose, int>> poseMixerReferences = new Dictionary<PoseMixer, Dictionary<TargetPose, int>>();
            Dictionary<MovementAnimationTrack, int> removedTracks = new Dictionary<MovementAnimationTrack, int>();

            Dictionary<ControlMap_Movement, ControlMap_DimensionalMovement> removeMovementMapsAndParents = new Dictionary<ControlMap_Movement, ControlMap_DimensionalMovement>();
            Dictionary<ControlMap_Movement, int> removedSubmapsWithOriginalIndex = new Dictionary<ControlMap_Movement, int>();
            List<IMovementPostProcessor> postProcessorsToRemove = new List<IMovementPostProcessor>();

            List<Part> allChildrenAndParts = new List<Part>();
            foreach (PartHolder holder in holders)
            {
                allChildrenAndParts.Add(holder.part);
                allChildrenAndParts.AddRange(holder.GetAllChildParts());
            }
            List<ISelectable> allSelectableToRemove = new List<ISelectable>();


            foreach (Part part in allChildrenAndParts)
            {
                if (part is Motor)
                {
                    Motor motor = part as Motor;
                    // Every link is recorded with its index in the motor's jointLinks; a link
                    // already recorded keeps its first index.
                    for (int i = 0; i < motor.jointLinks.Count; i++)
                    {
                        if (!motorLinksToOriginalIndex.ContainsKey(motor.jointLinks[i]))
                        {
                            motorLinksToOriginalIndex.Add(motor.jointLinks[i], i);
                        }
                    }
                }

                if (part is EffectorPart)
                {
                    EffectorPart effectorPart = part as EffectorPart;
                    var serialController = SerialCommsManager.Instance.GetControllerForHardwareEffector(effectorPart);
                    if (serialController != null)//let's remove the serial effector too
                    {
                        controllersMap.Add(effectorPart, serialController);
                        // The effector is removed from both the controller's metadata and, when it
                        // has a serial effector, from the controller itself.
                        SerialCommsManager.Instance.GetMetaDataForController(serialController).RemoveEffector(effectorPart);
                        if (effectorPart.GetSerialEffector() != null)
                        {
                            serialController.RemoveEffector(effectorPart.GetSerialEffector());
                        }
                    }

                    // The post processor is detached from its leader here, and from each follower
                    // in the loop below; each processor is recorded once for undo.
                    if(effectorPart.postProcessorAsFollower != null)
                    {
                        if (!postProcessorsToRemove.Contains(effectorPart.postProcessorAsFollower))
                        {
                            postProcessorsToRemove.Add(effectorPart.postProcessorAsFollower);
                        }
                        ((EffectorPart)effectorPart.postProcessorAsFollower.Leader).RemovePostProcessorAsLeader(effectorPart.postProcessorAsFollower);
                    }

                    if(effectorPart.postProcessorsAsLeader.Count > 0)
                    {
                        foreach(var leaderPostProcessor in effectorPart.postProcessorsAsLeader)
                        {
                            if (!postProcessorsToRemove.Contains(leaderPostProcessor))
                            {
                                postProcessorsToRemove.Add(leaderPostProcessor);
                            }
                            ((EffectorPart)leaderPostProcessor.Follower).RemovePostProcessorAsFollower(leaderPostProcessor);
                        }
                    }
                    

                }

                if (part is ArticulationJoint)
                {
                    ArticulationJoint articulationJoint = part as ArticulationJoint;

                    if (articulationJoint.motorLink != null && !motorLinksToOriginalIndex.ContainsKey(articulationJoint.motorLink))
                    {
                        // Links are only recorded here and are removed after this loop, so each
                        // IndexOf runs against an untouched jointLinks list and every stored index
                        // refers to the original order.
                        motorLinksToOriginalIndex.Add(articulationJoint.motorLink, articulationJoint.motorLink.motor.jointLinks.IndexOf(articulationJoint.motorLink));
                    }

                    if (articulationJoint.associatedNode != null)
                    {
                        if (!physicsChainNodesByChain.ContainsKey(articulationJoint.associatedNode.parentChain))
                        {
                            physicsChainNodesByChain.Add(articulationJoint.associatedNode.parentChain, new List<PhysicsChainNode>());
                        }
                        physicsChainNodesByChain[articulationJoint.associatedNode.parentChain].Add(articulationJoint.associatedNode);
                        // Physics chain nodes are removed right away, grouped by their chain for
                        // undo.
                        articulationJoint.associatedNode.parentChain.RemoveNodes(new List<PhysicsChainNode>() { articulationJoint.associatedNode });
                    }
                }

                // The part leaves the registry during the loop, so the GetParts calls below only
                // return parts not yet processed or not being deleted.
                if (parts.Contains(part)) parts.Remove(part);
                if (part != null)
                {
                    allSelectableToRemove.Add(part);
                }
                //remove any references to this from IKTargets
                foreach (IKChain ikChain in Instance.GetParts<IKChain>())
                {
                    bool modifiedChain = false;
                    // The root is checked before the tip, so a part that is both root and tip of
                    // one chain only clears the root.
                    if (ikChain.rootJoint == part)
                    {
                        ikChain.rootJoint = null;
                        modifiedChain = true;
                    }
                    else if (ikChain.TipPoint == part)
                    {
                        ikChain.TipPoint = null;
                        modifiedChain = true;
                    }

                    if (modifiedChain)
                    {
                        if (!ikChainsTargetsContainingDeletedPart.ContainsKey(ikChain))
                        {
                            ikChainsTargetsContainingDeletedPart.Add(ikChain, new List<Part>());
                        }
                        ikChainsTargetsContainingDeletedPart[ikChain].Add(part);
                    }
                }

                //remove references to this animatable in TargetPoses
                if (part is IAnimatable)
                {
                    foreach (TargetPose targetPose in Instance.GetParts<TargetPose>())
                    {
                        // The pose map is read before DeleteAnimatable, so the stored driver
                        // target is the one being removed.
                        var animatablesMap = targetPose.GetCurrentPose(false);
                        if (animatablesMap.ContainsKey(part as IAnimatable))
                        {
                            targetPose.DeleteAnimatable(new List<IAnimatable>() { part as IAnimatable }, false);
                            if (!poseReferencesToAnimatables.ContainsKey(targetPose))
                            {
                                poseReferencesToAnimatables.Add(targetPose, new List<IAnimatableDriverTarget>());
                            }
                            poseReferencesToAnimatables[targetPose].Add(animatablesMap[part as IAnimatable]);
                        }
                    }
                }

                if(part is TargetPose)
                {
                    foreach (PoseBlend poseBlend in Instance.GetParts<PoseBlend>())
                    {
                        PoseBlend.PoseBlendWeightPoint weightPointToRemove = poseBlend.GetBlendWeightPointForPose(part as TargetPose);
                        if (weightPointToRemove != null)
                        {
                            // The index is read before DeletePoses so undo can put the weight
                            // point back in its old position.
                            int indexOfWeightPoint = poseBlend.weightPoints.IndexOf(weightPointToRemove);
                            poseBlend.DeletePoses(new List<TargetPose>() { part as TargetPose });

                            if (!poseReferencesToBlendWeightPoints.ContainsKey(poseBlend))
                            {
                                poseReferencesToBlendWeightPoints.Add(poseBlend, new List<(PoseBlend.PoseBlendWeightPoint, int indexInPoseBlend)>());
                            }
                            poseReferencesToBlendWeightPoints[poseBlend].Add(new(weightPointToRemove, indexOfWeightPoint));
                        }
                    }

                    foreach (PoseMixer poseMixer in Instance.GetParts<PoseMixer>())
                    {
                        if (poseMixer.targetPoses.Contains(part as TargetPose))
                        {
                            int indexOfPose = poseMixer.targetPoses.IndexOf(part as TargetPose);
                            // The command state is filled by DeletePoses with the tracks and
                            // submaps it removes, which are then merged into the dictionaries kept
                            // for undo.
                            var commandState = new PoseMixerPosesChangedCommandState(poseMixer);

                            poseMixer.DeletePoses(new List<TargetPose>() { part as TargetPose }, true, commandState);

                            EventsManager.Instance.SendEvent(new UIEvent_PoseMixerTargetPoseRemoved(poseMixer, part as TargetPose));

                            if (!poseMixerReferences.ContainsKey(poseMixer))
                            {
                                poseMixerReferences.Add(poseMixer, new Dictionary<TargetPose, int>());
                            }
                            poseMixerReferences[poseMixer].Add(part as TargetPose, indexOfPose);

                            foreach(var movementTrack in commandState.removedInternalTracks.Keys)
                            {
                                removedTracks.Add(movementTrack, commandState.removedInternalTracks[movementTrack]);
                            }

                            foreach (var movementMap in commandState.removedSubmapsToIndex.Keys)
                            {
                                removedSubmapsWithOriginalIndex.Add(movementMap, commandState.removedSubmapsToIndex[movementMap]);
                            }

                            foreach (var movementMap in commandState.removedSubmapsToParentDimensional.Keys)
                            {
                                removeMovementMapsAndParents.Add(movementMap, commandState.removedSubmapsToParentDimensional[movementMap]);
                            }
                        }
                    }
                }
            }

            // Links are cut from both ends only after every index has been captured above.
            foreach (MotorJointLink link in motorLinksToOriginalIndex.Keys)
            {
                link.motor.RemoveJointLink(link);
                link.articulationJoint.motorLink = null;
            }

            Dictionary<BotAnimationTrack, IAnimatable> previousAnimatablesMap = new Dictionary<BotAnimationTrack, IAnimatable>();
            foreach (Part part in allChildrenAndParts)
            {
                if (part is IAnimatable)
                {
                    foreach (BotAnimationClip clip in AnimationManager.Instance.animationClips)
                    {
                        foreach (BotAnimationTrack track in clip.animationTracks)
                        {
                            // The track keeps the deleted part's name in cachedAnimatableName and
                            // loses its reference; the old reference is kept for undo.
                            if (track.animatable == part as IAnimatable)
                            {
                                previousAnimatablesMap.Add(track, track.animatable);
                                track.cachedAnimatableName = (track.animatable as Part).Name;
                                track.animatable = null;
                            }
                        }
                    }
                }
            }

            foreach (Part part in allChildrenAndParts)
            {
                if (part is IAnimatable)
                {
                    foreach (ControlScheme scheme in ControlSchemeManager.Instance.controlSchemes)
                    {
                        ILiveControlMap controlMap = scheme.GetControlMapForAnimatable(part as IAnimatable);
                        if (controlMap != null)
                        {
                            // The index is read before deregistering, while the control map is
                            // still in the scheme.
                            int originalIndex = scheme.GetIndexOfControlmap(controlMap);
                            scheme.DeregisterControlMap(part as IAnimatable);
                            deletedControlMaps.Add(controlMap, (scheme, originalIndex));
                        }
                    }
                }
            }

            // Selectables are deregistered before the objects are destroyed.
            StudioSelectionManager.Instance.PartSelectionSet.DeregisterSelectables(allSelectableToRemove);

            foreach (PartHolder holder in holders)
            {
                // DestroyImmediate removes the objects at once, so they are already gone when
                // UIEvent_PartsDestroyed is sent; destroying a top-level view takes its children
                // with it.
                DestroyImmediate(holder.part.partView.gameObject);
            }

            EventsManager.Instance.SendEvent(new UIEvent_PartsDestroyed(allChildrenAndParts));

            // When not undoable, nothing is recorded and the selection is left as it is.
            if (undoable)
            {
                List<ICommandState> multiCommandList = new List<ICommandState>()
                {
                    { new PartsDeletedCommandState(holders, motorLinksToOriginalIndex, controllersMap, previousAnimatablesMap, physicsChainNodesByChain, ikChainsTargetsContainingDeletedPart, poseReferencesToAnimatables, poseReferencesToBlendWeightPoints, deletedControlMaps, poseMixerReferences, removedTracks, removedSubmapsWithOriginalIndex, removeMovementMapsAndParents, postProcessorsToRemove) }
                };

                StudioSelectionManager.Instance.PartSelectionSet.ClearSelection();
                // The selection step records the parts as passed in, not the reduced top-level
                // list.
                PartSelectionCommandState partSelection = new PartSelectionCommandState(partsToDelete, new List<Part>());
                multiCommandList.Add(partSelection);

                var multiCommandWrapper = new MultipleCommandWrapper(multiCommandList, "Part Deleted");
                StudioUndo.Instance.RegisterCommandState(multiCommandWrapper);
            }
        }

        /// <summary>
        /// Present the modal "are you sure?" prompt and destroy things if confirmed
        /// </summary>
        public void DeleteAllSelectedParts()
        {
            // The selection is read when the prompt opens; the confirm callback deletes that
            // captured list.
            List<Part> selectedParts = GetAllSelectedParts();

            string title = selectedParts.Count > 1 ? "Delete Selected Parts?" : "Delete Selected Part?";
            string body = selectedParts.Count > 1 ? "Are you sure you want to delete these parts? Any child parts will be deleted as well." : "Are you sure you want to delete this part? Any child parts will be deleted as well.";
            GenericModalData genericModalData = new GenericModalData(title, body, delegate ()
            {
                DeleteParts(selectedParts, true);
            });
            EventsManager.Instance.SendEvent(new UIEvent_ShowGenericModal(genericModalData));
        }
        #endregion

        #region hide/unhide/reparent parts functions

        public void HideAllParts()
        {
            // Only top-level objects are toggled; their children follow because SetActive on a
            // parent deactivates the subtree.
            foreach (Part part in GetTopLevelParts())
            {
                part.partView.gameObject.SetActive(false);
            }
        }

        public void UnhideAllParts()
        {
            foreach (Part part in GetTopLevelParts())
            {
                part.partView.gameObject.SetActive(true);
            }
        }

        public void ReparentPart(Part target, Part newParent)
        {
            // With a null parent the part becomes top-level under partSpawn; both branches keep
            // the world position and rotation.
            if (newParent != null)
            {
                target.partView.transform.SetParent(newParent.partView.transform, true);
            }
            else
            {
                target.partView.transform.SetParent(partSpawn);
            }
            // The home pose is reset to the new local values, so the part's home matches where it
            // now sits under the new parent.
            target.SetHomeLocalPosition(target.partView.transform.localPosition, false);
            target.SetHomeLocalRotation(target.partView.transform.localRotation, false);

            EventsManager.Instance.SendEvent(new UIEvent_PartReparented(target, newParent));
        }


        public void SetPartSiblingIndex(Part target, int index)
        {

            // The index is among all children of the current parent transform, including non-part
            // objects.
            target.partView.transform.SetSiblingIndex(index);

            EventsManager.Instance.SendEvent(new UIEvent_PartIndexChanged(target, index));
        }
        #endregion


        /// <summary>
        /// Collects home targets for every jog-able part except the given animatables and all of
        /// their sub-animatables.
        /// </summary>
        public Jogger.JogParams GetJogToHomeParams(List<IAnimatable> animatablesWithSubanimatablesToIngore)
        {
            Jogger.JogParams jogParams = new Jogger.JogParams(new List<IAnimatableDriverTarget>());
            List<IAnimatable> animatablesToIgnore = new List<IAnimatable>();

            foreach(IAnimatable animatable in animatablesWithSubanimatablesToIngore)
            {
                if (!animatablesToIgnore.Contains(animatable))
                {
                    animatablesToIgnore.Add(animatable);
                }
                foreach (var subAnimatable in animatable.GetAnimatableDriver().GetAllSubAnimatables(true, true))
                {
                    if (!animatablesToIgnore.Contains(subAnimatable))
                    {
                        animatablesToIgnore.Add(subAnimatable);
                    }
                }
            }

            foreach(PoseBlend poseBlend in GetParts<PoseBlend>())
            {
                if (!animatablesToIgnore.Contains(poseBlend))
                {
                    // Pose blend and pose mixer targets are also put in
                    // animatablesToIgnoreSubanimatablesAndSiblings.
                    var target = poseBlend.GetAnimatableDriver().GetHomeTarget();
                    jogParams.targets.Add(target);
                    jogParams.animatablesToIgnoreSubanimatablesAndSiblings.Add(target);
                }
            }

            foreach (PoseMixer poseMixer in GetParts<PoseMixer>())
            {
                if (!animatablesToIgnore.Contains(poseMixer))
                {
                    var target = poseMixer.GetAnimatableDriver().GetHomeTarget();
                    jogParams.targets.Add(target);
                    jogParams.animatablesToIgnoreSubanimatablesAndSiblings.Add(target);
                }
            }

            foreach (EventCaster pulseTarget in GetParts<EventCaster>())
            {
                // An event caster is added only when its driver has a home target.
                if (!animatablesToIgnore.Contains(pulseTarget) && pulseTarget.GetAnimatableDriver().GetHomeTarget() != null)
                {
                    jogParams.targets.Add(pulseTarget.GetAnimatableDriver().GetHomeTarget());
                }
            }

            //add all our joints that have motors so we don't double add the motors for them
            List<Motor> motorsToIgnore = new List<Motor>();
            List<ArticulationJoint> addedJoints = new List<ArticulationJoint>();
            foreach (ArticulationJoint joint in GetParts<ArticulationJoint>())
            {
                if (!animatablesToIgnore.Contains(joint))
                {
                    // Joints sharing a driver are siblings, so only the first joint per driver
                    // adds a target.
                    bool usingSameAnimatableDriverAsAddedJoint = false;
                    foreach(ArticulationJoint added in addedJoints)
                    {
                        if (added.GetAnimatableDriver().GetAllSiblingAnimatables().Contains(joint))
                        {
                            usingSameAnimatableDriverAsAddedJoint = true;
                            break;
                        }
                    }

                    if (!usingSameAnimatableDriverAsAddedJoint)
                    {
                        jogParams.targets.Add(joint.GetAnimatableDriver().GetHomeTarget());
                        addedJoints.Add(joint);
                        // Motors reachable from an added joint's driver are noted so the motor
                        // loop below skips them: joint J driven by motor M adds J's target, and M
                        // gets no separate one.
                        foreach (IAnimatable subAnimatable in joint.GetAnimatableDriver().GetAllSubAnimatables(false, true))
                        {
                            if (!motorsToIgnore.Contains(subAnimatable as Motor))
                            {
                                motorsToIgnore.Add(subAnimatable as Motor);
                            }
                        }
                    }
                }
            }

            foreach(Motor motor in GetParts<Motor>())
            {
                // A motor gets its own home target only when it is not ignored and not driven
                // through an added joint.
                if (!animatablesToIgnore.Contains(motor) && !motorsToIgnore.Contains(motor))
                {
                    jogParams.targets.Add(motor.GetAnimatableDriver().GetHomeTarget());
                }
            }

            return jogParams;
        }
    }
}
