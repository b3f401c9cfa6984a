/*
 * Checks the part registry against a small robot scene. It covers type and object lookups,
 * hierarchy walks, reparenting, hiding, clearing, duplication with reference remapping, deletion
 * together with its undo record, and jog-to-home targets. Events are captured by a listener added
 * in the constructor. Selection and undo state are read through the scene's singletons.
 */
using System.Collections.Generic;
using System.Linq;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.ArticulationView;
using JalveVio.Bottango.Controllers;
using JalveVio.Bottango.UI;
using JalveVio.Core;
using JalveVio.Core.Events;
using UnityEngine;
using Xunit;

// The scene and the managers are static: one test at a time, each on a fresh RobotScene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PartDepotTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts with a freshly built scene
    /// and an empty event list.
    /// </summary>
    readonly RobotScene scene = RobotScene.Build();
    readonly List<object> events = new List<object>();

    public PartDepotTests()
    {
        // Every sent event is appended, so events.Last() is the newest one.
        EventsManager.Instance.AddListener(events.Add);
    }

    /// <summary>
    /// Null parts keep a null entry, so a missing part still shows up in a failing list.
    /// </summary>
    static List<string> Names(IEnumerable<Part> parts) => parts.Select(part => part?.Name).ToList();

    /// <summary>
    /// Replaces the whole selection with these parts, in the given order.
    /// </summary>
    void Select(params Part[] parts) => StudioSelectionManager.Instance.PartSelectionSet.SetSelection(SelectionUtil.PartsToSelectables(parts.ToList()));

    List<Part> Spawn(params Part[] parts)
    {
        // Each part is wrapped in a PartHolder and restored through the spawner, so it joins the
        // scene like the built-in parts; the same parts are returned.
        PartSpawner.Instance.Restore(parts.Select(part => new PartHolder(part)).ToList());
        return parts.ToList();
    }

    [Fact]
    public void QueriesFilterByTypeAndLookUpPartsByObject()
    {
        PartDepot depot = scene.depot;
        depot.Register(scene.shoulder);
        depot.GetAllParts().Clear();
        // The count stays at 11 (Base, Shoulder, Elbow, Hand, three motors, Gripper, Wave, Blend,
        // Arm IK). This shows that registering Shoulder again adds nothing and that clearing the
        // returned list leaves the registry intact.
        Assert.Equal(11, depot.GetAllParts().Count);
        Assert.Equal(new[] { "Shoulder Motor", "Elbow Motor", "Wrist Motor", "Gripper" }, Names(depot.GetParts<Motor>()));
        Assert.Equal(new[] { "Shoulder", "Elbow" }, Names(depot.GetPartsOfTypeAsParts<ArticulationJoint>()));
        Assert.Equal(7, depot.GetAllAnimatables().Count);

        GameObject colliderObject = new GameObject("Grip collider");
        // Gripper is expected to be found through the object of one of its partColliders, not only
        // through its own view.
        scene.gripper.partView.partColliders = new List<Collider>() { colliderObject.AddComponent<Collider>() };
        Assert.Same(scene.hand, depot.GetPart(scene.hand.partView.gameObject));
        Assert.Same(scene.gripper, depot.GetPart(colliderObject));
        Assert.Null(depot.GetPart(new GameObject("Floor")));

        Assert.Same(scene.shoulder, depot.GetRootParentAnimatable(scene.shoulderMotor, false));
        Assert.Same(scene.wristMotor, depot.GetRootParentAnimatable(scene.wristMotor, true));
        // With the flag true, a part that has no root parent animatable gives itself; with false,
        // it gives null.
        Assert.Null(depot.GetRootParentAnimatable(scene.wristMotor, false));
    }

    [Fact]
    public void HierarchyWalksFollowTheViews()
    {
        PartDepot depot = scene.depot;
        // A child of partSpawn that is not a part must be left out of the top-level list.
        new GameObject("Light").transform.SetParent(depot.partSpawn);
        Assert.Equal(new[] { "Base", "Wrist Motor", "Gripper", "Wave", "Blend", "Arm IK" }, Names(depot.GetTopLevelParts()));
        Assert.Equal(new[] { "Shoulder", "Shoulder Motor" }, Names(depot.GetAllChildParts(scene.robotBase)));
        // The walk is depth first, each parent before its children. Base holds Shoulder and
        // Shoulder Motor, Shoulder holds Elbow and Elbow Motor, and Elbow holds Hand.
        Assert.Equal(new[] { "Shoulder", "Elbow", "Hand", "Elbow Motor", "Shoulder Motor" }, Names(depot.GetAllChildPartsRecursive(scene.robotBase)));
        Assert.Same(scene.shoulder, depot.GetPartParent(scene.elbow));
        Assert.Null(depot.GetPartParent(scene.robotBase));
        Assert.Same(scene.elbow, depot.GetNearestPartParentOfType<ArticulationJoint>(scene.hand));
        Assert.Null(depot.GetNearestPartParentOfType<ArticulationJoint>(scene.shoulder));
        Assert.Equal(new[] { "Base", "Shoulder", "Elbow" }, Names(depot.GetAllParentsInDecendingOrderOfPart(scene.hand)));
        Assert.Equal(new[] { "Elbow", "Shoulder", "Base" }, Names(depot.GetAllParentsInAscendingOrderOfPart(scene.hand)));
        // Elbow Motor comes after Elbow under Shoulder, hence index 1.
        Assert.Equal(1, depot.GetPartSiblingIndex(scene.elbowMotor));
    }

    [Fact]
    public void TopLevelReductionAndSharedParent()
    {
        PartDepot depot = scene.depot;
        // Hand is dropped because it descends from Base, which is also in the list.
        Assert.Equal(new[] { "Base" }, Names(depot.GetAllTopLevelPartsFromListOfParts(new List<Part>() { scene.hand, scene.robotBase })));
        Assert.Equal(new[] { "Elbow", "Wrist Motor" }, Names(depot.GetAllTopLevelPartsFromListOfParts(new List<Part>() { scene.elbow, scene.wristMotor })));
        Assert.Null(depot.GetSharedParent(new List<Part>()));
        Assert.Same(scene.shoulder, depot.GetSharedParent(new List<Part>() { scene.hand, scene.elbow, scene.elbowMotor }));
        // Elbow's parent is Shoulder and Shoulder Motor's parent is Base. The result is null even
        // though Base is an ancestor of both, so only one shared direct parent counts, after
        // top-level reduction (Hand under Elbow collapses into Elbow in the case above).
        Assert.Null(depot.GetSharedParent(new List<Part>() { scene.elbow, scene.shoulderMotor }));
    }

    [Fact]
    public void ReparentKeepsTheWorldPositionAsHomeAndSiblingIndexMoves()
    {
        scene.depot.ReparentPart(scene.hand, scene.robotBase);
        // The new local position (0,3,0) keeps Hand's world position, and it also becomes its home
        // position.
        Assert.Equal(new Vector3(0, 3, 0), scene.hand.partView.transform.localPosition);
        Assert.Equal(new Vector3(0, 3, 0), scene.hand.homeLocalPosition);
        // Assert.Equal works here because record events compare by field values.
        Assert.Equal(new UIEvent_PartReparented(scene.hand, scene.robotBase), events.Last());

        scene.depot.ReparentPart(scene.elbow, null);
        Assert.Contains(scene.elbow, scene.depot.GetTopLevelParts());
        // With no parent, the home local position is Elbow's world position, (0,2,0).
        Assert.Equal(new Vector3(0, 2, 0), scene.elbow.homeLocalPosition);

        scene.depot.SetPartSiblingIndex(scene.wave, 0);
        // The sibling index applies among top-level parts, so Wave moves to the front.
        Assert.Same(scene.wave, scene.depot.GetTopLevelParts()[0]);
        Assert.Equal(new UIEvent_PartIndexChanged(scene.wave, 0), events.Last());
    }

    [Fact]
    public void HideDeactivatesTheTopLevelViewsOnly()
    {
        scene.depot.HideAllParts();
        Assert.False(scene.robotBase.partView.gameObject.activeSelf);
        // Only the top-level views are switched off. Hand's own flag stays true, and the stub's
        // activeSelf reflects only the object's own flag.
        Assert.True(scene.hand.partView.gameObject.activeSelf);
        scene.depot.UnhideAllParts();
        Assert.True(scene.robotBase.partView.gameObject.activeSelf);
    }

    [Fact]
    public void ClearDestroysTheViewsAndEmptiesTheRegistry()
    {
        scene.depot.Clear();
        Assert.Empty(scene.depot.GetAllParts());
        // Assert.Null would fail on the still-set reference, but the stub's == treats a destroyed
        // object as null.
        Assert.True(scene.hand.partView == null);
        Assert.Empty(scene.depot.GetTopLevelParts());
    }

    [Fact]
    public void DuplicateRemapsEveryReferenceOntoTheClones()
    {
        // Moving Arm IK, Wave and Blend under Base makes them part of the duplicated tree, along
        // with the joints and motors they refer to.
        scene.depot.ReparentPart(scene.arm, scene.robotBase);
        scene.depot.ReparentPart(scene.wave, scene.robotBase);
        scene.depot.ReparentPart(scene.blend, scene.robotBase);
        Select(scene.robotBase, scene.hand);

        scene.depot.HandleDuplicateSelectedParts();

        // Hand lies under Base, so only one top-level clone is made and selected.
        Part baseClone = (Part)StudioSelectionManager.Instance.PartSelectionSet.CurrentSelection.Single();
        Assert.NotSame(scene.robotBase, baseClone);
        // The recursive walk leaves out Base's clone itself; every cloned name is unique, so
        // ToDictionary succeeds.
        Dictionary<string, Part> clones = scene.depot.GetAllChildPartsRecursive(baseClone).ToDictionary(part => part.Name);
        // 11 originals plus 9 clones: Base and its 8 descendants (Shoulder, Elbow, Hand, Elbow
        // Motor, Shoulder Motor, Arm IK, Wave, Blend).
        Assert.Equal(20, scene.depot.GetAllParts().Count);
        Assert.Same(baseClone, scene.depot.GetPartParent(clones["Shoulder"]));
        Assert.Same(clones["Shoulder Motor"], ((ArticulationJoint)clones["Shoulder"]).motorLink.motor);
        Assert.Same(clones["Shoulder"], ((Motor)clones["Shoulder Motor"]).jointLinks.Single().articulationJoint);
        IKChain armClone = (IKChain)clones["Arm IK"];
        Assert.Same(clones["Shoulder"], armClone.rootJoint);
        Assert.Same(clones["Hand"], armClone.TipPoint);
        Assert.Equal(new IAnimatable[] { (IAnimatable)clones["Shoulder"], (IAnimatable)clones["Elbow"] }, ((TargetPose)clones["Wave"]).pose.Keys);
        PoseBlend blendClone = (PoseBlend)clones["Blend"];
        Assert.Same(clones["Wave"], blendClone.weightPoints.Single().targetPose);
        // The clone's weight point, pointing at the cloned Wave, is announced as the newest event.
        Assert.Equal(new UIEvent_PoseBlendTargetPoseAdded(blendClone, blendClone.weightPoints[0], 0), events.Last());

        // The originals must still point at original parts after the clones are remapped.
        Assert.Same(scene.shoulder, scene.arm.rootJoint);
        Assert.Same(scene.hand, scene.arm.TipPoint);
        Assert.Same(scene.shoulder, scene.shoulderMotor.jointLinks.Single().articulationJoint);
        Assert.Contains(scene.shoulder, scene.wave.pose.Keys);
        Assert.Same(scene.wave, scene.blend.weightPoints.Single().targetPose);
        var undo = (MultipleCommandWrapper)StudioUndo.Instance.undoStack.Single();
        Assert.Equal("Parts Duplicated", undo.name);
        // Duplication is recorded as one wrapped undo step; its second state keeps the selection
        // from before the clones were selected.
        Assert.Equal(new List<Part>() { scene.robotBase, scene.hand }, ((PartSelectionCommandState)undo.commandStates[1]).oldSelection);
    }

    [Fact]
    public void DuplicateWithoutTheMotorOrPoseLinksTheOriginalMotorAndDropsTheWeightPoint()
    {
        Select(scene.elbow, scene.blend);
        scene.depot.HandleDuplicateSelectedParts();

        var clones = StudioSelectionManager.Instance.PartSelectionSet.CurrentSelection.Cast<Part>().ToList();
        // Elbow Motor was not duplicated, so Elbow's clone links to the original motor, which now
        // has two joint links.
        Assert.Same(scene.elbowMotor, ((ArticulationJoint)clones[0]).motorLink.motor);
        Assert.Equal(2, scene.elbowMotor.jointLinks.Count);
        Assert.Same(scene.shoulder, scene.depot.GetPartParent(clones[0]));
        // Wave was not duplicated, so Blend's clone has no weight point to point at and gets none,
        // while the original keeps its own.
        Assert.Empty(((PoseBlend)clones[1]).weightPoints);
        Assert.Single(scene.blend.weightPoints);
    }

    [Fact]
    public void DeleteRemovesThePartsWithEveryReferenceToThem()
    {
        PoseMixer mixer = new PoseMixer() { Name = "Mixer", targetPoses = { scene.wave } };
        TargetPose rest = new TargetPose() { Name = "Rest" };
        // Rest refers to one part that will be deleted (Elbow) and one that survives (Wrist
        // Motor).
        rest.pose.Add(scene.elbow, new AnimatableDriverTarget(scene.elbow.GetAnimatableDriver(), 0.5f));
        rest.pose.Add(scene.wristMotor, new AnimatableDriverTarget(scene.wristMotor.GetAnimatableDriver(), 0.5f));
        Spawn(mixer, rest);
        MovementAnimationTrack internalTrack = scene.AddTrack(mixer);
        internalTrack.targetPose = scene.wave;
        ControlScheme scheme = ControlSchemeManager.Instance.controlSchemes[0];
        ControlMap_DimensionalMovement mixerMap = new ControlMap_DimensionalMovement(mixer) { submaps = { new ControlMap_Movement(null) } };
        ILiveControlMap gripperMap = scheme.controlMaps[0];
        // Inserting at 0 pushes the gripper's map to index 1, the index the undo state must
        // record.
        scheme.controlMaps.Insert(0, mixerMap);
        PhysicsChain chain = new PhysicsChain();
        new PhysicsChainNode(chain, scene.elbow);
        var gripperSerialEffector = scene.gripper.GetSerialEffector();
        Select(scene.shoulder, scene.wave, scene.gripper);

        // Deleting Shoulder also removes its descendants, Elbow, Hand and Elbow Motor, giving six
        // parts in all.
        scene.depot.DeleteParts(new List<Part>() { scene.shoulder, scene.wave, scene.gripper }, true);

        var deleted = new List<Part>() { scene.shoulder, scene.elbow, scene.hand, scene.elbowMotor, scene.wave, scene.gripper };
        Assert.Empty(scene.depot.GetAllParts().Intersect(deleted));
        Assert.True(scene.elbow.partView == null);
        // The single destroyed event lists each requested part followed by its descendants:
        // Shoulder, Elbow, Hand, Elbow Motor, then Wave and Gripper.
        Assert.Equal(deleted, events.OfType<UIEvent_PartsDestroyed>().Single().parts);
        Assert.Empty(scene.shoulderMotor.jointLinks);
        Assert.Null(scene.shoulder.motorLink);
        Assert.DoesNotContain(scene.gripper, scene.metaData.effectors);
        Assert.DoesNotContain(gripperSerialEffector, scene.controller.effectors);
        Assert.Empty(scene.wristMotor.postProcessorsAsLeader);
        Assert.Empty(chain.nodes);
        // Arm IK itself survives, but it loses its root and tip, which were deleted.
        Assert.Null(scene.arm.rootJoint);
        Assert.Null(scene.arm.TipPoint);
        // Only the deleted Elbow is dropped from Rest's pose.
        Assert.Equal(new IAnimatable[] { scene.wristMotor }, rest.pose.Keys);
        Assert.Empty(scene.blend.weightPoints);
        Assert.Empty(mixer.targetPoses);
        Assert.DoesNotContain(internalTrack, scene.clip.animationTracks);
        Assert.Empty(mixerMap.submaps);
        Assert.Contains(new UIEvent_PoseMixerTargetPoseRemoved(mixer, scene.wave), events);
        var elbowMotorTrack = scene.clip.animationTracks[1];
        // Elbow Motor's track stays in the clip with no animatable and keeps the deleted part's
        // name.
        Assert.Null(elbowMotorTrack.animatable);
        Assert.Equal("Elbow Motor", elbowMotorTrack.cachedAnimatableName);
        // Gripper's control map goes, while the mixer's map stays with its submap removed.
        Assert.Equal(new ILiveControlMap[] { mixerMap }, scheme.controlMaps);
        Assert.Empty(StudioSelectionManager.Instance.PartSelectionSet.CurrentSelection);

        var undo = (MultipleCommandWrapper)StudioUndo.Instance.undoStack.Single();
        Assert.Equal("Part Deleted", undo.name);
        var state = (PartsDeletedCommandState)undo.commandStates[0];
        Assert.Equal(new[] { 0, 0 }, state.motorLinksToOriginalIndex.Values);
        // 4 is the internal track's former index in the clip.
        Assert.Equal(4, state.removedTracks[internalTrack]);
        Assert.Equal(0, state.removedSubmapsWithOriginalIndex.Values.Single());
        // The map is stored with its scheme and its index 1, where it sat after the insert above.
        Assert.Equal((scheme, 1), state.deletedControlMaps[gripperMap]);
        Assert.Equal(0, state.poseReferencesToBlendWeightPoints[scene.blend].Single().indexInPoseBlend);
        Assert.Equal(new List<Part>() { scene.shoulder, scene.wave, scene.gripper }, ((PartSelectionCommandState)undo.commandStates[1]).oldSelection);
    }

    [Fact]
    public void DeleteAllSelectedPartsWaitsForTheModalAndDeletesTheCapturedSelection()
    {
        Select(scene.wristMotor, scene.gripper);
        scene.depot.DeleteAllSelectedParts();

        // The plural title follows from two parts being selected.
        Assert.Equal("Delete Selected Parts?", scene.modal.shownModal.title);
        // Nothing is deleted until the modal is confirmed.
        Assert.Equal(11, scene.depot.GetAllParts().Count);
        // Changing the selection before confirming must not change what gets deleted: the captured
        // Wrist Motor and Gripper go, 11 down to 9, and Wave stays.
        Select(scene.wave);
        scene.modal.Confirm();
        Assert.Equal(9, scene.depot.GetAllParts().Count);
        Assert.DoesNotContain(scene.gripper, scene.depot.GetAllParts());
        Assert.Contains(scene.wave, scene.depot.GetAllParts());

        Select(scene.wave);
        scene.depot.DeleteAllSelectedParts();
        // A single selected part gives the singular title.
        Assert.Equal("Delete Selected Part?", scene.modal.shownModal.title);
    }

    [Fact]
    public void JogToHomeGivesOneTargetPerIndependentDriver()
    {
        PoseMixer mixer = new PoseMixer() { Name = "Mixer" };
        EventCaster silent = new EventCaster() { Name = "Silent" };
        EventCaster bell = new EventCaster() { Name = "Bell" };
        ArticulationJoint wrist = new ArticulationJoint() { Name = "Wrist" };
        // Wrist is linked to Shoulder Motor and gets no target of its own in the list below.
        new MotorJointLink(wrist, scene.shoulderMotor);
        // Bell, with home 1, gets a target; Silent, left at its default home, gets none.
        bell.GetAnimatableDriver().homeValue = 1;
        Spawn(mixer, silent, bell, wrist);

        var jogParams = scene.depot.GetJogToHomeParams(new List<IAnimatable>());
        Assert.Equal(new[] { "Blend", "Mixer", "Bell", "Shoulder", "Elbow", "Wrist Motor", "Gripper" }, Names(jogParams.targets.Select(target => (Part)target.GetAnimatableDriver().animatable)));
        // Only Blend and Mixer are marked so that their sub-animatables and siblings get no curve
        // of their own.
        Assert.Equal(new[] { "Blend", "Mixer" }, Names(jogParams.animatablesToIgnoreSubanimatablesAndSiblings.Select(target => (Part)target.GetAnimatableDriver().animatable)));

        // Excluded animatables get no target.
        var withoutElbow = scene.depot.GetJogToHomeParams(new List<IAnimatable>() { scene.elbow });
        Assert.Equal(new[] { "Blend", "Mixer", "Bell", "Shoulder", "Wrist Motor", "Gripper" }, Names(withoutElbow.targets.Select(target => (Part)target.GetAnimatableDriver().animatable)));
    }

    [Fact]
    public void JogCurvesMoveDriversHomeButNotTheMarkedSubAnimatables()
    {
        // Elbow is moved to 0.6 but still gets no curve, since it falls among the marked
        // sub-animatables.
        scene.elbow.GetAnimatableDriver().value = 0.6f;
        scene.wristMotor.GetAnimatableDriver().value = 0.25f;
        var jogParams = scene.depot.GetJogToHomeParams(new List<IAnimatable>());

        var curves = Jogger.GetJogCurves(jogParams).Cast<JalveVio.Bottango.Movement.MovementCurve>().ToList();
        Assert.Same(scene.wristMotor, curves.Single().GetAnimatableDriver().animatable);
        // Wrist Motor moves from 0.25 to home 0 in |0 - 0.25| × 1000 = 250 ms.
        Assert.Equal((0.25f, 0f, 250L), (curves[0].startValue, curves[0].endValue, curves[0].GetDurrationInMS()));

        jogParams.forceIfAlreadyAtTarget = true;
        // Forcing adds curves for drivers already at home, giving 3 in all, while the marked
        // animatables are still skipped.
        Assert.Equal(3, Jogger.GetJogCurves(jogParams).Count);
    }
}
