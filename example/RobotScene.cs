/*
 * Builds a fresh scene on each call. It destroys every leftover object, puts the editor's managers
 * on one object, and creates the parts. It restores the parts through PartSpawner, then nests them
 * with ReparentPart. After that it registers one serial controller and wires the gripper as the
 * wrist's follower and as the target of a live control map. Last it adds a two-second clip.
 * AddTrack, AddWristRelayPeer and ExportConfig read clip, metaData and controller, so they only
 * work on a scene returned by Build.
 */
using System.Collections.Generic;
using BotTangoSerial;
using JalveVio.BotRoomLink;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.Controllers;
using JalveVio.Bottango.Movement;
using JalveVio.Bottango.UI;
using JalveVio.Core;
using JalveVio.Core.Events;
using UnityEngine;

/// <summary>
/// Does the engine's part: a fresh scene with the editor's managers, and a small robot arm spawned
/// through PartSpawner, arranged with ReparentPart, on one serial controller, with one clip. The
/// gripper follows the wrist, and a control scheme moves it live.
/// </summary>
public class RobotScene
{
    public PartDepot depot;
    public GenericModal modal;
    public Structure robotBase, hand;
    public ArticulationJoint shoulder, elbow;
    public Motor shoulderMotor, elbowMotor, wristMotor;
    public Dynamixel gripper;
    public TargetPose wave;
    public PoseBlend blend;
    public IKChain arm;
    /// <summary>
    /// Created with the scene, so Build can register it and AddWristRelayPeer can name it as the
    /// bridge.
    /// </summary>
    public SerialController controller = new SerialController();
    public SerialControllerMetaData metaData;
    public BotAnimationClip clip;

    public static RobotScene Build()
    {
        // The scene is static: whatever an earlier run left in it goes first.
        for (Transform leftOver; (leftOver = Object.FindObjectOfType<Transform>()) != null;)
        {
            // DestroyImmediate is needed here: Destroy only removes objects at the end of the
            // frame, so the loop would find the same Transform again and never end.
            Object.DestroyImmediate(leftOver.gameObject);
        }

        RobotScene scene = new RobotScene();
        // AnimationManager.Instance is a scene search, so managers must exist in the scene before
        // the code below uses Instance.
        GameObject managers = new GameObject("Managers");
        managers.AddComponent<EventsManager>();
        managers.AddComponent<PartSpawner>();
        managers.AddComponent<SerialCommsManager>();
        managers.AddComponent<AnimationManager>();
        managers.AddComponent<StudioSelectionManager>();
        managers.AddComponent<StudioUndo>();
        managers.AddComponent<ControlSchemeManager>();
        scene.modal = managers.AddComponent<GenericModal>();
        scene.depot = new GameObject("PartDepot").AddComponent<PartDepot>();
        scene.depot.partSpawn = new GameObject("partSpawn").transform;
        new GameObject("PartSerializationDepot").AddComponent<PartSerializationDepot>();

        scene.robotBase = new Structure() { Name = "Base" };
        // Home heights rise along y, with Shoulder at 1, Elbow at 2 and Hand at 3.
        scene.shoulder = new ArticulationJoint() { Name = "Shoulder", homeLocalPosition = new Vector3(0, 1, 0) };
        scene.elbow = new ArticulationJoint() { Name = "Elbow", homeLocalPosition = new Vector3(0, 2, 0) };
        scene.hand = new Structure() { Name = "Hand", homeLocalPosition = new Vector3(0, 3, 0) };
        scene.shoulderMotor = new Motor() { Name = "Shoulder Motor", identifier = "9" };
        scene.elbowMotor = new Motor() { Name = "Elbow Motor", identifier = "10" };
        scene.wristMotor = new Motor() { Name = "Wrist Motor", identifier = "11", minSignal = 500, maxSignal = 2500 };
        scene.gripper = new Dynamixel() { Name = "Gripper", identifier = "1" };
        scene.wave = new TargetPose() { Name = "Wave" };
        scene.blend = new PoseBlend() { Name = "Blend" };
        // The IK chain runs from Shoulder down to Hand, across the Elbow between them.
        scene.arm = new IKChain() { Name = "Arm IK", rootJoint = scene.shoulder, TipPoint = scene.hand };
        // The links are built for their effect only and are not kept; the Shoulder Motor and Elbow
        // Motor are then reached through each joint's motorLink.
        new MotorJointLink(scene.shoulder, scene.shoulderMotor);
        new MotorJointLink(scene.elbow, scene.elbowMotor);
        // Wave poses Shoulder at 0.8 and Elbow at 0.3.
        scene.wave.pose.Add(scene.shoulder, new AnimatableDriverTarget(scene.shoulder.GetAnimatableDriver(), 0.8f));
        scene.wave.pose.Add(scene.elbow, new AnimatableDriverTarget(scene.elbow.GetAnimatableDriver(), 0.3f));
        // Blend has one weight point, at x 1, so picking the nearest point along x always yields
        // Wave.
        scene.blend.weightPoints.Add(new PoseBlend.PoseBlendWeightPoint(scene.wave, new Vector2(1, 0)));

        List<Part> parts = new List<Part>() { scene.robotBase, scene.shoulder, scene.elbow, scene.hand, scene.shoulderMotor, scene.elbowMotor, scene.wristMotor, scene.gripper, scene.wave, scene.blend, scene.arm };
        // Parts are restored before any ReparentPart call; the Wrist Motor, Gripper, Wave, Blend
        // and Arm IK stay at top level.
        PartSpawner.Instance.Restore(parts.ConvertAll(part => new PartHolder(part)));
        scene.depot.ReparentPart(scene.shoulder, scene.robotBase);
        scene.depot.ReparentPart(scene.elbow, scene.shoulder);
        scene.depot.ReparentPart(scene.hand, scene.elbow);
        scene.depot.ReparentPart(scene.shoulderMotor, scene.robotBase);
        scene.depot.ReparentPart(scene.elbowMotor, scene.shoulder);

        // The Gripper is registered as an effector here, alongside the three motors.
        scene.metaData = new SerialControllerMetaData() { Name = "Arm Controller", effectors = { scene.shoulderMotor, scene.elbowMotor, scene.wristMotor, scene.gripper } };
        SerialCommsManager.Instance.AddController(scene.controller, scene.metaData);
        // Makes the Gripper follow the Wrist Motor.
        new MovementPostProcessor(scene.wristMotor, scene.gripper);
        ControlSchemeManager.Instance.controlSchemes.Add(new ControlScheme() { controlMaps = { new ControlMap_Movement(scene.gripper) } });

        // Two seconds at 30 frames a second; the shoulder and elbow start together.
        scene.clip = new BotAnimationClip() { name = "Wave", durationInFrames = 60, FPS = 30 };
        // Arguments are driver, start ms, duration ms, start value, end value, eased; the Shoulder
        // goes from 0.2 to 0.8 over 0 to 1000 ms, eased.
        scene.AddTrack(scene.shoulderMotor, new MovementCurve(scene.shoulderMotor.GetAnimatableDriver(), 0, 1000, 0.2f, 0.8f, true));
        // The Elbow's two curves chain: 0.5 to 0.1 over 0 to 1000 ms, then 0.1 to 0.4 over 1000 to
        // 1500 ms.
        scene.AddTrack(scene.elbowMotor, new MovementCurve(scene.elbowMotor.GetAnimatableDriver(), 0, 1000, 0.5f, 0.1f, false),
            new MovementCurve(scene.elbowMotor.GetAnimatableDriver(), 1000, 500, 0.1f, 0.4f, true));
        // The Wrist runs from 500 to 1500 ms and the Gripper from 0 to 500 ms, both inside the
        // clip's 60 / 30 = 2 s.
        scene.AddTrack(scene.wristMotor, new MovementCurve(scene.wristMotor.GetAnimatableDriver(), 500, 1000, 0, 1, false));
        scene.AddTrack(scene.gripper, new MovementCurve(scene.gripper.GetAnimatableDriver(), 0, 500, 0, 1, false));
        AnimationManager.Instance.animationClips.Add(scene.clip);
        return scene;
    }

    /// <summary>
    /// Adds to clip, so clip must be set before the first call.
    /// </summary>
    public MovementAnimationTrack AddTrack(IAnimatable animatable, params MovementCurve[] curves)
    {
        MovementAnimationTrack track = new MovementAnimationTrack() { animatable = animatable, curves = new List<MovementCurve>(curves) };
        clip.animationTracks.Add(track);
        return track;
    }

    /// <summary>
    /// Moves the Wrist Motor onto a relay peer of the bridge, which reaches it at MAC 0A:0B:0C.
    /// </summary>
    public SerialController AddWristRelayPeer(SerialController bridge)
    {
        // The Wrist Motor is removed from both the Arm Controller's metadata and its serial
        // effector list, so it ends up registered on the peer alone.
        metaData.RemoveEffector(wristMotor);
        controller.RemoveEffector(wristMotor.GetSerialEffector());
        SerialController peer = new SerialController();
        // The peer's communication type points at the bridge, which is how the peer is reached.
        SerialCommsManager.Instance.AddController(peer, new SerialControllerMetaData()
        {
            Name = "Wrist Peer",
            effectors = { wristMotor },
            communicationTypeMetaData = new SerialCommunicationType_RelayPeer_MetaData() { bridgeController = bridge, sharedSerialAPIMetadata = { lastRecievedMACAddress = new byte[] { 10, 11, 12 } } }
        });
        return peer;
    }

    public StudioExportConfig ExportConfig(StudioExportConfig.Format format, bool loop)
    {
        // One playback setting, for the same clip that export starts from; loop decides whether it
        // repeats.
        return new StudioExportConfig() { format = format, startingClip = clip, playbackClipSettings = { new StudioExportConfig.PlaybackClipSetting() { clip = clip, loop = loop } } };
    }
}
