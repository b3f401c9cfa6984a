/*
 * Checks the text the studio export produces for a small robot arm scene, from grouping effectors
 * under their controllers, through setup, curve, sampled and loop command strings, to whole code,
 * JSON and SD card exports. xUnit builds a new class instance for each test, so every test starts
 * from a freshly built scene and may change it freely. Expected values are exact strings in which
 * registrations appear as rE lines, curves as sC, synchronized groups as sS, samples as sI and
 * relayed lines as sR plus a peer id. The three whole-export tests share one expectation through
 * AssertBridgeStreams, differing only in how a newline is written.
 */
using System.Collections.Generic;
using System.Linq;
using BotTangoSerial;
using JalveVio.Bottango;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.Movement;
using Newtonsoft.Json.Linq;
using Xunit;

public class StudioExportTests
{
    readonly RobotScene scene = RobotScene.Build();

    /// <summary>
    /// A new list on each access, in shoulder, elbow, wrist order, which is the order the grouping
    /// assertions expect.
    /// </summary>
    List<IHardwareEffector> ArmEffectors => new List<IHardwareEffector>() { scene.shoulderMotor, scene.elbowMotor, scene.wristMotor };

    /// <summary>
    /// Dropping empty entries keeps the trailing newline of every stream from adding an empty last
    /// element.
    /// </summary>
    static string[] Lines(string text) => text.Split('\n', System.StringSplitOptions.RemoveEmptyEntries);

    static void AssertInStartOrder(string[] curveLines)
    {
        // Skips to the first sC field and takes the field two after it, so "sR,0,sC,11,500,..."
        // yields 500 and "sS,sC,9,0,..." yields 0; every line passed in must contain an sC field.
        var startTimes = curveLines.Select(line => long.Parse(line.Split(',').SkipWhile(field => field != "sC").ElementAt(2))).ToList();
        // Comparing against the sorted copy accepts equal neighbouring times but rejects any later
        // time placed before an earlier one.
        Assert.Equal(startTimes.OrderBy(time => time), startTimes);
    }

    [Fact]
    public void ControllersGetTheDistinctEffectorsOfTheValidTracks()
    {
        // Track 0 now names the shoulder rather than its motor, yet the expected effectors still
        // include the shoulder motor.
        scene.clip.animationTracks[0].animatable = scene.shoulder;
        scene.AddTrack(new Motor() { Name = "Loose" });
        // A track holding only a cached name and no animatable must be skipped.
        scene.clip.animationTracks.Add(new MovementAnimationTrack() { cachedAnimatableName = "Deleted" });

        // The same clip is passed twice, so the expected list shows effectors are not repeated.
        var controllersToEffectors = StudioExport.GetDriversAndEffectorsForAnimations(new List<BotAnimationClip>() { scene.clip, scene.clip });

        Assert.Equal(new[] { scene.controller }, controllersToEffectors.Keys);
        Assert.Equal(ArmEffectors, controllersToEffectors[scene.controller]);
    }

    [Fact]
    public void SetupRegistersEachEffectorFromTheFirstClipThatDrivesIt()
    {
        BotAnimationClip second = new BotAnimationClip() { name = "Second", durationInFrames = 30, FPS = 30 };
        second.animationTracks.Add(new MovementAnimationTrack() { animatable = scene.wristMotor, curves = { new MovementCurve(scene.wristMotor.GetAnimatableDriver(), 0, 500, 0.5f, 0, false) } });
        second.animationTracks.Add(new MovementAnimationTrack() { animatable = scene.shoulder, curves = { new MovementCurve(scene.shoulder.GetAnimatableDriver(), 0, 500, 1, 0, false) } });
        StudioExportConfig config = scene.ExportConfig(StudioExportConfig.Format.sd, false);
        config.startingClip = second;
        config.playbackClipSettings.Add(new StudioExportConfig.PlaybackClipSetting() { clip = second });
        Motor spare = new Motor() { Name = "Spare", identifier = "12" };
        var controllersToEffectors = StudioExport.GetDriversAndEffectorsForAnimations(config.GetSelectedClips());
        // Added after grouping, so setup must register effectors that no clip drives.
        controllersToEffectors[scene.controller].Add(spare);

        // Passing true writes newlines as the escaped two characters, as in the code export below.
        var setup = StudioExport.GetSetupCommandString(config, controllersToEffectors, scene.controller, true);

        // Starting values come from the first clip driving each effector: the wrist's 0.5 maps
        // into 500..2500 as 1500 and the shoulder's 1 into 1000..2000 as 2000.
        Assert.Equal("rE,9,1000,2000,100,2000\\nrE,10,1000,2000,100,1500\\nrE,11,500,2500,100,1500\\nrE,12,1000,2000,100,1000\\n", setup.ToString());
    }

    [Fact]
    public void CurvesArePaddedToTheClipAndSentOnePerCommandWithoutSync()
    {
        var commands = StudioExport.GetAnimationCommandString(scene.clip, ArmEffectors, scene.controller, false);

        // Lines are ordered by start time, and tracks that end early get a holding curve up to the
        // 2000 ms clip end, such as the shoulder's 1800 held from 1000 for 1000 ms.
        Assert.Equal("sC,9,0,1000,1200,1800,1\nsC,10,0,1000,1500,1100,0\nsC,11,500,1000,500,2500,0\nsC,10,1000,500,1100,1400,1\n" +
            "sC,9,1000,1000,1800,1800,0\nsC,10,1500,500,1400,1400,0\nsC,11,1500,500,2500,2500,0\n", commands.ToString());
        Assert.Equal(2000, StudioExport.GetAnimationDurationInMs(scene.clip));
    }

    [Fact]
    public void CurvesThatStartTogetherShareBoundedSyncLinesUnlessOneCommandIsLeft()
    {
        scene.metaData.communicationTypeMetaData.sharedSerialAPIMetadata.allowSyncCurves = true;
        ((MovementAnimationTrack)scene.clip.animationTracks[2]).curves.Insert(0, new MovementCurve(scene.wristMotor.GetAnimatableDriver(), 0, 500, 0, 0, false));

        var commands = Lines(StudioExport.GetAnimationCommandString(scene.clip, ArmEffectors, scene.controller, false).ToString());

        // The first group holds only two commands because of the line length bound, so the wrist's
        // curve at 0 becomes its own sS line, while the lone curve at 500 stays a plain sC.
        Assert.Equal(new[] { "sS,sC,9,0,1000,1200,1800,1;sC,10,0,1000,1500,1100,0", "sS,sC,11,0,500,500,500,0", "sC,11,500,1000,500,2500,0",
            "sS,sC,10,1000,500,1100,1400,1;sC,9,1000,1000,1800,1800,0", "sS,sC,10,1500,500,1400,1400,0;sC,11,1500,500,2500,2500,0" }, commands);
        Assert.All(commands, line => Assert.True(line.Length <= CommandIntent_SyncronizedCurveCommandWrapper.MaxLineLength));

        // With one effector no two curves start together, so no sS line appears even with sync
        // allowed.
        var shoulderOnly = StudioExport.GetAnimationCommandString(scene.clip, new List<IHardwareEffector>() { scene.shoulderMotor }, scene.controller, false);
        Assert.Equal("sC,9,0,1000,1200,1800,1\nsC,9,1000,1000,1800,1800,0\n", shoulderOnly.ToString());
    }

    [Fact]
    public void SampledStrategySendsInstantCommandsInTickOrder()
    {
        scene.metaData.streamingStrategy = BTO_STREAMING_STRATEGY.BTOSS;
        // At 50 Hz a tick is 20 ms, so the 2000 ms clip gives 2000 / 20 + 1 = 101 distinct ticks,
        // counting 0.
        scene.metaData.instantOnlyTargetHz = 50;

        var commands = StudioExport.GetAnimationCommandString(scene.clip, new List<IHardwareEffector>() { scene.elbowMotor, scene.wristMotor }, scene.controller, false);

        var ticks = commands.dataResults.Select(result => result.animationStartTime).ToList();
        Assert.Equal(ticks.OrderBy(tick => tick), ticks);
        Assert.Equal(Enumerable.Range(0, 101).Select(step => step * 20L), ticks.Distinct());
        var atHalfSecond = commands.dataResults.Where(result => result.animationStartTime == 500).Select(result => result.animationDataString);
        // Sorted because only the set of lines within one tick is fixed; the elbow sits midway
        // between 1500 and 1100 and the wrist at its starting 500.
        Assert.Equal(new[] { "sI,10,1300\n", "sI,11,500\n" }, atHalfSecond.OrderBy(line => line));
    }

    [Fact]
    public void LoopReturnsEasedFromTheEndPoseToTheStartPoseAfterTheClip()
    {
        var loop = StudioExport.GetAnimationLoopCommandString(scene.clip, ArmEffectors, scene.controller, false);

        // Each return starts at 2000, the clip end, and runs from the final pose to the first, for
        // example the shoulder from 1800 back to 1200.
        Assert.Equal("sC,9,2000,600,1800,1200,1\nsC,10,2000,100,1400,1500,1\nsC,11,2000,1000,2500,500,1\n", loop.ToString());
    }

    [Fact]
    public void NamesAreMadeUniqueAndMergedResultsPutForcedEntriesFirstAndKeepEqualTimesInOrder()
    {
        var controllers = new List<SerialController>() { scene.controller };
        foreach (string name in new[] { "Arm Controller1", "Arm Controller" })
        {
            controllers.Add(new SerialController());
            SerialCommsManager.Instance.AddController(controllers.Last(), new SerialControllerMetaData() { Name = name });
        }
        // The scene controller keeps "Arm Controller", the existing "Arm Controller1" stays, and
        // the later duplicate becomes "Arm Controller2" because suffix 1 is taken.
        Assert.Equal(new[] { "Arm Controller", "Arm Controller1", "Arm Controller2" }, StudioExport.GetUniqueControllerNames(controllers));

        var results = new StudioExport.AnimationExportDataResultContainer();
        results.AddResult("late\n", 20, false);
        results.AddResult("forced\n", 50, true);
        var mergedIn = new StudioExport.AnimationExportDataResultContainer();
        mergedIn.AddResult("early\n", 10, false);
        results.Merge(mergedIn);
        // The forced entry leads despite its time of 50, then the rest follow by time, including
        // the merged one.
        Assert.Equal("forced\nearly\nlate\n", results.ToString());

        // The sync lines of one split wrapper share their start time and keep the order handed out.
        var splitLines = Enumerable.Range(0, 20).Select(part => $"sS,part {part}\n").ToList();
        var split = new StudioExport.AnimationExportDataResultContainer();
        splitLines.ForEach(line => split.AddResult(line, 1000, false));
        // Merging even an empty container reorders the results, which must keep these twenty
        // equal-time lines as added.
        split.Merge(new StudioExport.AnimationExportDataResultContainer());
        Assert.Equal(string.Concat(splitLines), split.ToString());
    }

    [Fact]
    public void ABridgeRegistersItsRelayPeerFirstAndThePeersCommandsAreWrapped()
    {
        SerialController hub = new SerialController();
        SerialCommsManager.Instance.AddController(hub, new SerialControllerMetaData() { Name = "Hub" });
        SerialController peer = scene.AddWristRelayPeer(hub);
        StudioExportConfig config = scene.ExportConfig(StudioExportConfig.Format.sd, false);
        var controllersToEffectors = StudioExport.GetDriversAndEffectorsForAnimations(config.GetSelectedClips());
        Assert.Equal(new[] { scene.controller, hub, peer }, controllersToEffectors.Keys);
        // The hub drives nothing itself; it only appears because the peer relays through it.
        Assert.Empty(controllersToEffectors[hub]);

        var peersToID = new Dictionary<SerialController, int>() { { peer, 3 } };
        var setup = StudioExport.GetSetupCommandString(config, controllersToEffectors, hub, false);
        setup.Merge(StudioExport.GetSetupCommandString(config, controllersToEffectors, peer, false, peersToID, hub));
        // The hub contributes the rR line and the peer's registration is wrapped with its id 3.
        Assert.Equal("rR,0A0B0C\nsR,3,rE,11,500,2500,100,500\n", setup.ToString());
        var peerCommands = StudioExport.GetAnimationCommandString(scene.clip, controllersToEffectors[peer], peer, false, 3, hub);
        Assert.Equal("sR,3,sC,11,500,1000,500,2500,0\nsR,3,sC,11,1500,500,2500,2500,0\n", peerCommands.ToString());

        controllersToEffectors.Remove(peer);
        // Without the peer in the map the hub has nothing to set up.
        Assert.Equal("", StudioExport.GetSetupCommandString(config, controllersToEffectors, hub, false).ToString());
    }

    /// <summary>
    /// The arm controller bridges to a relay peer holding the Wrist Motor; the clip loops.
    /// </summary>
    Dictionary<string, string> ExportWithRelayPeer(StudioExportConfig.Format format)
    {
        // Relaying through the arm controller makes it the bridge for the wrist.
        scene.AddWristRelayPeer(scene.controller);
        return StudioExport.Build(scene.ExportConfig(format, true)).GetFiles();
    }

    static void AssertBridgeStreams(string setup, string clip, string newline)
    {
        // The peer is addressed as 0 here.
        Assert.Equal($"rR,0A0B0C{newline}rE,9,1000,2000,100,1200{newline}rE,10,1000,2000,100,1500{newline}sR,0,rE,11,500,2500,100,500{newline}", setup);
        string[] clipLines = clip.Split(newline, System.StringSplitOptions.RemoveEmptyEntries);
        // Seven clip curves, two of them relayed, plus three loop returns.
        Assert.Equal(10, clipLines.Length);
        Assert.Contains("sR,0,sC,11,500,1000,500,2500,0", clipLines);
        Assert.Contains("sC,9,2000,600,1800,1200,1", clipLines);
        Assert.Contains("sR,0,sC,11,2000,1000,2500,500,1", clipLines);
        AssertInStartOrder(clipLines);
    }

    [Fact]
    public void CodeExportHoldsEachStreamAsAStringLiteral()
    {
        var files = ExportWithRelayPeer(StudioExportConfig.Format.code);

        // The header is named after the controller.
        string[] code = Lines(files.Single(file => file.Key == "Arm Controller_AnimationData.h").Value);
        Assert.Equal(new[] { "// Arm Controller", "// Wave" }, code.Where(line => line.StartsWith("//")));
        // Takes the text between the first pair of quotes, where newlines appear escaped.
        string Literal(string name) => code.Single(line => line.StartsWith($"const char {name}[] = \"")).Split('"')[1];
        AssertBridgeStreams(Literal("SETUP_CHAR_ARRAY"), Literal("ANIMATION_0_CHAR_ARRAY"), "\\n");
    }

    [Fact]
    public void JsonExportHoldsEachControllersNameSetupAndClips()
    {
        var files = ExportWithRelayPeer(StudioExportConfig.Format.json);

        // Only the bridge is listed; the peer's streams sit inside it.
        JObject controller = (JObject)JObject.Parse(files.Single(file => file.Key == "animations.json").Value)["controllers"].Single();
        Assert.Equal("Arm Controller", (string)controller["name"]);
        Assert.Equal("Wave", (string)controller["clips"].Single()["name"]);
        AssertBridgeStreams((string)controller["setup"], (string)controller["clips"][0]["commands"], "\n");
    }

    [Fact]
    public void SDCardExportWritesAFolderPerControllerWithAFilePerStream()
    {
        var files = ExportWithRelayPeer(StudioExportConfig.Format.sd);

        // One folder for the bridge, with the clip stream named by its index.
        Assert.Equal(new[] { "Arm Controller/setup.txt", "Arm Controller/0.txt" }, files.Keys);
        AssertBridgeStreams(files["Arm Controller/setup.txt"], files["Arm Controller/0.txt"], "\n");
    }
}
