/*
 * Builds the robot scene, then drives the part depot and the export code step by step and prints
 * each result. The steps share state and must run in this order. The Wrist Motor moved under Base
 * in the hierarchy step stays there. The Shoulder copies made by duplication are deleted in the
 * next step. The streaming strategy is switched to BTOSS and back to CURVES before the exports.
 * The relay peer is added just before the exports, so only they see the Wrist Motor on its own
 * controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BotTangoSerial;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.Controllers;
using JalveVio.Bottango.UI;
using JalveVio.Core;

// The start: builds the robot scene, then presses the editor's buttons one job at a time and prints
// what each returns.
RobotScene scene = RobotScene.Build();
PartDepot depot = scene.depot;
// Prints the type name of each event handed to listeners, so events raised by the later steps show
// up between the printed results.
JalveVio.Core.Events.EventsManager.Instance.AddListener(uiEvent => Console.WriteLine("  event: " + uiEvent.GetType().Name));

// Turns any list into "[A, B]". An item that is not a Part, or is null, prints as "null", so a
// wrong type in a result is visible rather than thrown.
string Names(IEnumerable<object> items) => "[" + string.Join(", ", items.Select(item => (item as Part)?.Name ?? "null")) + "]";

Console.WriteLine("== Hierarchy ==");
Console.WriteLine("parts: " + Names(depot.GetAllParts()));
Console.WriteLine("motors: " + Names(depot.GetParts<Motor>()) + ", animatables: " + depot.GetAllAnimatables().Count);
Console.WriteLine("top level: " + Names(depot.GetTopLevelParts()));
Console.WriteLine("children of Base: " + Names(depot.GetAllChildParts(scene.robotBase)) + ", all: " + Names(depot.GetAllChildPartsRecursive(scene.robotBase)));
// RobotScene.Build nests Hand under Elbow under Shoulder under Base, so the two orders print that
// chain forwards and backwards.
Console.WriteLine("parents of Hand, root first: " + Names(depot.GetAllParentsInDecendingOrderOfPart(scene.hand)) + ", nearest first: " + Names(depot.GetAllParentsInAscendingOrderOfPart(scene.hand)) + ", nearest joint: " + depot.GetNearestPartParentOfType<ArticulationJoint>(scene.hand).Name);
// Elbow was given home y 2 in RobotScene.Build; printing the view's local y beside it shows
// whether ReparentPart placed the view at its home.
Console.WriteLine("Elbow local position: " + scene.elbow.partView.transform.localPosition.y + ", home: " + scene.elbow.homeLocalPosition.y + ", sibling index of Elbow Motor: " + depot.GetPartSiblingIndex(scene.elbowMotor));
Console.WriteLine("top level of [Hand, Base]: " + Names(depot.GetAllTopLevelPartsFromListOfParts(new List<Part>() { scene.hand, scene.robotBase })) + ", shared parent of [Elbow, Elbow Motor]: " + depot.GetSharedParent(new List<Part>() { scene.elbow, scene.elbowMotor })?.Name);
Console.WriteLine("part of Shoulder's view: " + depot.GetPart(scene.shoulder.partView.gameObject).Name + ", root animatable of Shoulder Motor: " + ((Part)depot.GetRootParentAnimatable(scene.shoulderMotor, true)).Name);
// The Wrist Motor was left at top level in Build; from here on it stays a child of Base, at
// sibling index 0.
depot.ReparentPart(scene.wristMotor, scene.robotBase);
depot.SetPartSiblingIndex(scene.wristMotor, 0);
Console.WriteLine("Wrist Motor under " + depot.GetPartParent(scene.wristMotor).Name + " at index " + depot.GetPartSiblingIndex(scene.wristMotor) + ", local y " + scene.wristMotor.partView.transform.localPosition.y + ", home y " + scene.wristMotor.homeLocalPosition.y);
// Hidden views are restored on the next line, so the later steps work with active views.
depot.HideAllParts();
Console.WriteLine("hidden: Base active " + scene.robotBase.partView.gameObject.activeSelf + ", Hand active " + scene.hand.partView.gameObject.activeSelf);
depot.UnhideAllParts();

Console.WriteLine("== Duplicate the selected Shoulder ==");
// Duplication reads the current selection, so Shoulder is selected first.
StudioSelectionManager.Instance.PartSelectionSet.SetSelection(new List<ISelectable>() { scene.shoulder });
depot.HandleDuplicateSelectedParts();
// The copy is read back as the first selected item, so this step depends on duplication leaving
// its copies selected with the Shoulder copy first; the cast throws otherwise.
ArticulationJoint shoulderCopy = (ArticulationJoint)StudioSelectionManager.Instance.PartSelectionSet.CurrentSelection[0];
Console.WriteLine("copies: " + Names(depot.GetAllChildPartsRecursive(shoulderCopy).Prepend(shoulderCopy)) + " under " + depot.GetPartParent(shoulderCopy).Name);
// The Elbow copy is taken as the first child of the Shoulder copy, mirroring the original Shoulder
// > Elbow nesting.
ArticulationJoint elbowCopy = (ArticulationJoint)depot.GetAllChildParts(shoulderCopy)[0];
Console.WriteLine("copied Shoulder's motor: " + shoulderCopy.motorLink.motor.Name + " (now " + scene.shoulderMotor.jointLinks.Count + " links), copied Elbow's motor is the copy: " + (elbowCopy.motorLink.motor != scene.elbowMotor) + ", Arm IK root still Shoulder: " + (scene.arm.rootJoint == scene.shoulder));
// The cast throws if the newest undo entry is not a MultipleCommandWrapper.
Console.WriteLine("undo: " + ((MultipleCommandWrapper)StudioUndo.Instance.undoStack.Last()).name);

Console.WriteLine("== Delete the copies and the Gripper, after the prompt ==");
StudioSelectionManager.Instance.PartSelectionSet.SetSelection(new List<ISelectable>() { shoulderCopy, scene.gripper });
// Deletion waits on a confirmation prompt, so the part count printed next is still the count from
// before the delete.
depot.DeleteAllSelectedParts();
Console.WriteLine("prompt: " + scene.modal.shownModal.title + " parts before confirming: " + depot.GetAllParts().Count);
// Only confirming the modal performs the delete.
scene.modal.Confirm();
Console.WriteLine("parts after: " + Names(depot.GetAllParts()) + ", Shoulder Motor links: " + scene.shoulderMotor.jointLinks.Count + ", undo: " + ((MultipleCommandWrapper)StudioUndo.Instance.undoStack.Last()).name);
// The Gripper was an effector on the controller, the Wrist Motor's follower, and the target of the
// only live control map, so these counts show whether deletion removed each of those references.
Console.WriteLine("controller effectors: " + scene.controller.effectors.Count + ", Wrist Motor followers: " + scene.wristMotor.postProcessorsAsLeader.Count + ", live control maps: " + ControlSchemeManager.Instance.controlSchemes[0].controlMaps.Count);

Console.WriteLine("== Jog to home ==");
// Moves two drivers away from their home value of 0, so jogging to home has something to move.
scene.elbow.GetAnimatableDriver().value = 0.6f;
scene.wristMotor.GetAnimatableDriver().value = 0.25f;
// The list passed in is empty; the depot decides which animatables take part.
Jogger.JogParams jogParams = depot.GetJogToHomeParams(new List<IAnimatable>());
foreach (AnimatableDriverTarget target in jogParams.targets)
{
    Console.WriteLine("home target: " + ((Part)target.GetAnimatableDriver().animatable).Name + " = " + target.value);
}
foreach (var curve in Jogger.GetJogCurves(jogParams))
{
    Console.WriteLine("jog curve: " + ((Part)curve.GetAnimatableDriver().animatable).Name + " from " + curve.GetStartTimeInMS() + " ms for " + curve.GetDurrationInMS() + " ms");
}

Console.WriteLine("== Command streams ==");
// Maps each controller used by the clip to its effectors; after the Gripper's deletion it covers
// the three motors.
var controllersToEffectors = StudioExport.GetDriversAndEffectorsForAnimations(new List<BotAnimationClip>() { scene.clip });
Console.WriteLine("controllers: " + string.Join(", ", StudioExport.GetUniqueControllerNames(controllersToEffectors.Keys.ToList())) + " with " + Names(controllersToEffectors[scene.controller]));
Console.Write("setup:\n" + StudioExport.GetSetupCommandString(scene.ExportConfig(StudioExportConfig.Format.sd, false), controllersToEffectors, scene.controller, false));
Console.WriteLine("clip of " + StudioExport.GetAnimationDurationInMs(scene.clip) + " ms:");
Console.Write(StudioExport.GetAnimationCommandString(scene.clip, controllersToEffectors[scene.controller], scene.controller, false));
Console.Write("loop return:\n" + StudioExport.GetAnimationLoopCommandString(scene.clip, controllersToEffectors[scene.controller], scene.controller, false));
// Shoulder and Elbow curves both start at 0 ms, so with sync curves on they can be sent together
// in one sync line.
scene.metaData.communicationTypeMetaData.sharedSerialAPIMetadata.allowSyncCurves = true;
Console.Write("with sync curves:\n" + StudioExport.GetAnimationCommandString(scene.clip, controllersToEffectors[scene.controller], scene.controller, false));
// BTOSS samples the curves into instant commands at instantOnlyTargetHz; the filter below keeps
// only those sampled at 500 ms.
scene.metaData.streamingStrategy = BTO_STREAMING_STRATEGY.BTOSS;
var sampled = StudioExport.GetAnimationCommandString(scene.clip, controllersToEffectors[scene.controller], scene.controller, false).dataResults;
Console.WriteLine("sampled at " + scene.metaData.instantOnlyTargetHz + " Hz: " + sampled.Count + " instant commands, at 500 ms: " + string.Join(" ", sampled.Where(result => result.animationStartTime == 500).Select(result => result.animationDataString.Trim())));
// Restored so the exports below stream whole curves.
scene.metaData.streamingStrategy = BTO_STREAMING_STRATEGY.CURVES;

Console.WriteLine("== The Wrist Motor moves onto a relay peer of the Arm Controller ==");
// From here the Wrist Motor is registered on the relay peer, not on the Arm Controller, and the
// exports reflect that.
scene.AddWristRelayPeer(scene.controller);
// Exports every value of the Format enum, each with looping on.
foreach (StudioExportConfig.Format format in Enum.GetValues<StudioExportConfig.Format>())
{
    Console.WriteLine("== Export as " + format + " ==");
    foreach (var file in StudioExport.Build(scene.ExportConfig(format, true)).GetFiles())
    {
        Console.WriteLine("--- " + file.Key + "\n" + file.Value);
    }
}

Console.WriteLine("== Clear ==");
// Clear empties the depot, so both counts printed next are expected to be 0.
depot.Clear();
Console.WriteLine("parts: " + depot.GetAllParts().Count + ", top level: " + depot.GetTopLevelParts().Count);
