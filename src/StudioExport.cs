/*
 * Turns selected animation clips into export text: one command line per entry, each tagged with a
 * start time and a flag that forces it to the front. GetDriversAndEffectorsForAnimations maps each
 * serial controller to the hardware effectors the clips use. GetSetupCommandString uses that map
 * to emit register commands for one controller, with relay-peer registrations first when the
 * controller is a relay bridge. GetAnimationCommandString and GetAnimationLoopCommandString turn a
 * clip's curves, or the jog back from its last pose to its first, into set-curve lines through
 * GetStringForCurves. All output collects in AnimationExportDataResultContainer, whose Sort and
 * Merge order entries for the chosen generator, and Build picks that generator from the config's
 * format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BotTangoSerial;
using JalveVio.Bottango;
using JalveVio.BotRoomLink;
using JalveVio.Bottango.Articulation;
using JalveVio.Bottango.Movement;
using UnityEngine;
using static Jogger;
using static MovementManager;

public static class StudioExport
{

    /// <summary>
    /// One exported command line together with the data used to order it among other lines.
    /// </summary>
    public class AnimationExportDataResult
    {
        /// <summary>
        /// Command text that already ends in a line terminator, either a real newline or the two
        /// characters backslash and n, depending on the caller's escapeNewline.
        /// </summary>
        public string animationDataString;
        /// <summary>
        /// Sort key in milliseconds; setup commands use 0, and curve commands use the curve's or
        /// sample's start time.
        /// </summary>
        public long animationStartTime;
        /// <summary>
        /// When true, the entry sorts ahead of every unforced entry, whatever its time.
        /// </summary>
        public bool forceAtStart;

        public AnimationExportDataResult(string dataString, long time, bool forceAtStart)
        {
            animationDataString = dataString;
            animationStartTime = time;
            this.forceAtStart = forceAtStart;
        }
    }

    public class AnimationExportDataResultContainer
    {
        /// <summary>
        /// Entries in insertion order until Sort or Merge reorders them.
        /// </summary>
        public List<AnimationExportDataResult> dataResults = new List<AnimationExportDataResult>();

        public void AddResult(string dataString, long time, bool forceAtStart)
        {
            dataResults.Add(new AnimationExportDataResult(dataString, time, forceAtStart));
        }

        /// <summary>
        /// Joins the lines in the list's current order, so call Sort or Merge first if the text
        /// must follow time order.
        /// </summary>
        public override string ToString()
        {
            string output = "";
            foreach (var result in dataResults)
            {
                output += result.animationDataString;
            }
            return output;
        }

        /// <summary>
        /// Merging re-sorts the combined list; entries with equal keys keep this container's first.
        /// </summary>
        public void Merge(AnimationExportDataResultContainer mergeInContainer)
        {
            dataResults.AddRange(mergeInContainer.dataResults);
            Sort();
        }

        /// <summary>
        /// Forced entries, the relay-registration commands, always sort before everything else; all
        /// other entries sort by start time. The sort is stable, so entries with equal keys, such
        /// as the lines of one split sync wrapper, keep their relative order.
        /// </summary>
        public void Sort()
        {
            dataResults = dataResults.OrderBy(result => result, Comparer<AnimationExportDataResult>.Create((a, b) => {
                // Example: (500, unforced), (0, unforced), (900, forced) sorts to (900, forced),
                // (0, unforced), (500, unforced), because the forced flag is checked before time.
                if (a.forceAtStart && !b.forceAtStart)
                    return -1; // 'a' comes first
                else if (!a.forceAtStart && b.forceAtStart)
                    return 1; // 'b' comes first
                else
                    return a.animationStartTime.CompareTo(b.animationStartTime); // sort by animationStartTime otherwise
            })).ToList();
        }
    }

    /// <summary>
    /// Builds, from every valid track of the given clips, a map from controller to the distinct
    /// effectors it drives. Dynamixel effectors are skipped, and so are effectors with no
    /// controller. A relay peer's bridge also gets a key, with an empty list unless the bridge
    /// drives effectors of its own, so setup output is still produced for the bridge.
    /// </summary>
    public static Dictionary<SerialController, List<IHardwareEffector>> GetDriversAndEffectorsForAnimations(List<BotAnimationClip> animationClips)
    {
        Dictionary<SerialController, List<IHardwareEffector>> output = new Dictionary<SerialController, List<IHardwareEffector>>();


        foreach (var animationClip in animationClips)
        {
            foreach (var track in animationClip.GetValidTracks())
            {
                var driver = track.GetAnimatableDriver();

                foreach (var effector in driver.GetHardwareEffectors(true))
                {
                    if (effector is Dynamixel)
                        continue;

                    var controller = SerialCommsManager.Instance.GetControllerForHardwareEffector(effector);
                    if (controller == null)
                        continue;

                    // Only relay peers whose metadata is the relay-peer type reach the bridge
                    // lookup; a null bridge adds nothing.
                    if (SerialCommsManager.Instance.GetMetaDataForController(controller).IsRelayPeer() &&
                        SerialCommsManager.Instance.GetMetaDataForController(controller).communicationTypeMetaData is SerialCommunicationType_RelayPeer_MetaData relayPeer_MetaData)
                    {
                        var bridge = SerialCommsManager.Instance.GetMetaDataForController(controller).GetBridgeController();
                        if (bridge != null && !output.ContainsKey(bridge))
                        {
                            output.Add(bridge, new List<IHardwareEffector>());
                        }
                    }

                    if (!output.ContainsKey(controller))
                    {
                        output.Add(controller, new List<IHardwareEffector>());
                    }

                    // Several tracks or clips can share an effector, so this check keeps each
                    // controller's list free of duplicates.
                    if (!output[controller].Contains(effector))
                    {
                        output[controller].Add(effector);
                    }
                }
            }
        }

        return output;
    }

    /// <summary>
    /// Creates the generator for the code, json or sd format, runs its Build with the same config,
    /// and returns it; any other format returns null and nothing is built.
    /// </summary>
    public static IStudioExportGenerator Build(StudioExportConfig exportConfig)
    {
        IStudioExportGenerator exportGenerator = null;
        switch (exportConfig.format)
        {
            case StudioExportConfig.Format.code:
                exportGenerator = new StudioExportGenerator_CPPCode();
                break;
            case StudioExportConfig.Format.json:
                exportGenerator = new StudioExportGenerator_JSON();
                break;
            case StudioExportConfig.Format.sd:
                exportGenerator = new StudioExportGenerator_SDCard();
                break;
        }

        if (exportGenerator == null)
        {
            return null;
        }

        exportGenerator.Build(exportConfig);

        return exportGenerator;
    }

    /// <summary>
    /// Produces the register commands for one controller, all at time 0. Set escapeNewline to emit
    /// the two characters backslash and n instead of a real newline, for text that will sit inside
    /// a string literal. peersToID and bridgeController only matter when the controller is a relay
    /// peer that has an entry in peersToID.
    /// </summary>
    public static AnimationExportDataResultContainer GetSetupCommandString(StudioExportConfig exportConfig, Dictionary<SerialController, List<IHardwareEffector>> controllersToEffectors,
        SerialController controller, bool escapeNewline, Dictionary<SerialController, int> peersToID = null, SerialController bridgeController = null)
    {
        AnimationExportDataResultContainer output = new AnimationExportDataResultContainer();

        // The controller must be a key of controllersToEffectors, or the indexer throws before
        // anything is produced.
        List<IHardwareEffector> effectors = controllersToEffectors[controller];

        // send the register command for each relay peer to the bridge
        if (SerialCommsManager.Instance.GetMetaDataForController(controller).IsRelayBridge())
        {
            // collect the peers of this bridge

            var driversAndEffectors = GetDriversAndEffectorsForAnimations(exportConfig.GetSelectedClips());
            // Peers are recomputed from the config's selected clips. A peer is kept only if its
            // bridge is this controller and the caller's map also contains it, so peers left out
            // of that map are not registered.
            List<SerialController> relayPeers = new List<SerialController>();
            foreach (var kvp in driversAndEffectors)
            {
                if (kvp.Key == controller)
                    continue;
                if (!SerialCommsManager.Instance.GetMetaDataForController(kvp.Key).IsRelayPeer() || SerialCommsManager.Instance.GetMetaDataForController(kvp.Key).GetBridgeController() != controller)
                    continue;
                if (relayPeers.Contains(kvp.Key))
                    continue;
                if (!controllersToEffectors.ContainsKey(kvp.Key))
                    continue;

                relayPeers.Add(kvp.Key);

            }

            foreach (var relay in relayPeers)
            {
                // Each peer is registered with the MAC address last received for it, as stored in
                // its shared serial metadata.
                byte[] macAddress = SerialCommsManager.Instance.GetMetaDataForController(relay).communicationTypeMetaData.sharedSerialAPIMetadata.lastRecievedMACAddress;
                var registerIntent = new CommandIntent_RegisterRelayController(controller, relay, macAddress);
                var commandConfig = SerialCommsManager.Instance.GetMetaDataForController(controller).GenerateCommandConfiguration(controller);
                var registerCommand = registerIntent.GetNextExecutableCommand(SerialCommunicationType.Serial, commandConfig) as ExecutableCommand_BottangoSerialAPI;

                string dataString = registerCommand.Raw;
                if (escapeNewline)
                {
                    dataString += "\\n";
                }
                else
                {
                    dataString += "\n";
                }
                // Forced and time 0, so relay registrations stay ahead of everything else even
                // after this container is merged with curve output.
                output.AddResult(dataString, 0, true);
            }
        }

        // Time-0 targets come from the starting clip first and then from each other playback clip.
        // This order decides precedence: an effector driven by several clips is matched to the
        // starting clip's target.
        List<List<IAnimatableDriverTarget>> driverTargetsForClips = new List<List<IAnimatableDriverTarget>>();
        driverTargetsForClips.Add(exportConfig.startingClip.GetTargetsForPlaytime(0));
        foreach (var setting in exportConfig.playbackClipSettings)
        {
            if (setting.clip != exportConfig.startingClip)
                driverTargetsForClips.Add(setting.clip.GetTargetsForPlaytime(0));
        }

        Dictionary<IHardwareEffector, IAnimatableDriverTarget> effectorsToClipTargets = new Dictionary<IHardwareEffector, IAnimatableDriverTarget>();
        List<IHardwareEffector> unassignedEffectors = new List<IHardwareEffector>();

        // Each effector takes the first target in clip order whose driver owns it; an effector
        // that no clip drives at time 0 goes to unassignedEffectors.
        foreach (IHardwareEffector e in effectors)
        {
            bool foundEffector = false;
            for (int i = 0; i < driverTargetsForClips.Count; i++)
            {
                if (foundEffector)
                    break;

                foreach (var driverTarget in driverTargetsForClips[i])
                {
                    if (driverTarget.GetAnimatableDriver().GetHardwareEffectors(true).Contains(e))
                    {
                        effectorsToClipTargets.Add(e, driverTarget);
                        foundEffector = true;
                        break;
                    }
                }
            }
            if(!foundEffector)
            {
                unassignedEffectors.Add(e);
                continue;
            }
        }
        var controllerMetaData = SerialCommsManager.Instance.GetMetaDataForController(controller);
        // Registration needs a target whose driver owns exactly this one effector. The matched
        // target is used directly when it is such a target; otherwise its sub-targets are
        // searched. If neither works, the effector falls back to the unassigned path.
        foreach (var effectorToDriverTarget in effectorsToClipTargets)
        {
            IAnimatableDriverTarget driverTarget = null;
            var hardwareEffectors = effectorToDriverTarget.Value.GetAnimatableDriver().GetHardwareEffectors();
            if (hardwareEffectors.Count == 1 && hardwareEffectors[0] == effectorToDriverTarget.Key)
            {
                driverTarget = effectorToDriverTarget.Value;
            }
            else
            {
                // Finds a sub-target that isolates this effector inside a driver that spans
                // several effectors.
                foreach (var subTarget in effectorToDriverTarget.Value.GetAnimatableDriver().GetAllSubAnimatableDriverTargetsForThisAnimatableDriverTarget(effectorToDriverTarget.Value, true))
                {
                    var subHardwareEffectors = subTarget.GetAnimatableDriver().GetHardwareEffectors();
                    if (subHardwareEffectors.Count == 1 && subHardwareEffectors[0] == effectorToDriverTarget.Key)
                    {
                        driverTarget = subTarget;
                        break;
                    }
                }
            }

            if (driverTarget == null)
            {
                unassignedEffectors.Add(effectorToDriverTarget.Key);
                continue;
            }

            // The hardware configuration is built from the matched time-0 target, so the register
            // command reflects the clip's starting state for this effector.
            var registerIntent = effectorToDriverTarget.Key.GenerateSerialHardwareConfiguration(driverTarget).GetRegisterCommandIntent();
            var registerCommand = registerIntent.GetNextExecutableCommand(SerialCommunicationType.Serial, controllerMetaData.GenerateCommandConfiguration(controller)) as ExecutableCommand_BottangoSerialAPI;

            string dataString = "";
            // For a relay peer with a known ID, the command is flagged with its bridge and
            // finalized with the peer's ID; otherwise the raw command is used as is.
            if (controllerMetaData.IsRelayPeer() && peersToID != null && peersToID.ContainsKey(controller))
            {
                registerCommand.FlagAsRelayPeer(controller, bridgeController);
                registerCommand.SetIDAndFinalizePeerCmd("sR", peersToID[controller], controlLoopDriver: null);
                dataString += registerCommand.Raw;
            }
            else
            {
                dataString += registerCommand.Raw;
            }

            if (escapeNewline)
            {
                dataString += "\\n";
            }
            else
            {
                dataString += "\n";
            }
            // Unforced at time 0, so these follow any relay registrations but precede every curve
            // command after sorting.
            output.AddResult(dataString, 0, false);
        }

        // Effectors without a usable target are still registered, with a configuration built from
        // a null target.
        if (unassignedEffectors.Count > 0)
        {
            foreach (var effector in unassignedEffectors)
            {
                var registerIntent = effector.GenerateSerialHardwareConfiguration(null).GetRegisterCommandIntent();
                var registerCommand = registerIntent.GetNextExecutableCommand(SerialCommunicationType.Serial, controllerMetaData.GenerateCommandConfiguration(controller)) as ExecutableCommand_BottangoSerialAPI;

                if (controllerMetaData.IsRelayPeer() && peersToID != null && peersToID.ContainsKey(controller))
                {
                    registerCommand.FlagAsRelayPeer(controller, bridgeController);
                    registerCommand.SetIDAndFinalizePeerCmd("sR", peersToID[controller], controlLoopDriver: null);
                }

                string dataString = registerCommand.Raw;
                if (escapeNewline)
                {
                    dataString += "\\n";
                }
                else
                {
                    dataString += "\n";
                }
                output.AddResult(dataString, 0, false);
            }
        }


        return output;
    }

    /// <summary>
    /// Takes every curve of the clip, normalizes them through a MovementSequence whose minimum
    /// duration is the clip length, and sorts them by start time. That sort is required because
    /// GetStringForCurves groups only adjacent curves with equal start times.
    /// </summary>
    public static AnimationExportDataResultContainer GetAnimationCommandString(BotAnimationClip clip, List<IHardwareEffector> validEffectors, SerialController controller, bool escapeNewline, int? peerID = null, SerialController bridgeController = null)
    {

        List<IMovementCurve> allCurves = PrepareCurvesForExport(clip.GetAllCurvesSync(), GetAnimationDurationInMs(clip));
        allCurves.Sort((c1, c2) => c1.GetStartTimeInMS().CompareTo(c2.GetStartTimeInMS()));

        return GetStringForCurves(allCurves, validEffectors, controller, escapeNewline, peerID, bridgeController);
    }

    /// <summary>
    /// Builds the loop-back motion: jog curves from the targets at the end of the clip to those at
    /// time 0. The curves start at the clip's duration, so they follow the end of the clip on the
    /// timeline. They are then normalized and sorted like the main clip's curves.
    /// </summary>
    public static AnimationExportDataResultContainer GetAnimationLoopCommandString(BotAnimationClip clip, List<IHardwareEffector> validEffectors, SerialController controller, bool escapeNewline, int? peerID = null, SerialController bridgeController = null)
    {

        List<IAnimatableDriverTarget> fromTargets = clip.GetTargetsForPlaytime(0);
        List<IAnimatableDriverTarget> toTargets = clip.GetTargetsForPlaytime(GetAnimationDurationInMs(clip));

        List<IMovementCurve> allCurves = PrepareCurvesForExport(GetJogCurves(
            new JogParams(fromTargets)
            {
                curved = true,
                startingOverrideTargets = toTargets,
                startTimeOffsetInMS = GetAnimationDurationInMs(clip),
                forceIfAlreadyAtTarget = false
            }), GetAnimationDurationInMs(clip));
        allCurves.Sort((c1, c2) => c1.GetStartTimeInMS().CompareTo(c2.GetStartTimeInMS()));

        return GetStringForCurves(allCurves, validEffectors, controller, escapeNewline, peerID, bridgeController);
    }

    /// <summary>
    /// Builds a MovementSequence only to read its curvesToPlay, the curve list it produces from the
    /// input and the minimum duration.
    /// </summary>
    static List<IMovementCurve> PrepareCurvesForExport(List<IMovementCurve> curves, long minimumDurationInMS)
    {
        var seq = new MovementSequence(curves, null, null, minimumDurationInMS);
        return seq.curvesToPlay;
    }

    /// <summary>
    /// Returns one name per controller, in input order. A repeated name gets the smallest numeric
    /// suffix from 1 up that is not yet taken. Example: A, A, A gives A, A1, A2; A, A1, A gives A,
    /// A1, A2 because A1 is already used.
    /// </summary>
    public static List<string> GetUniqueControllerNames(List<SerialController> controllers)
    {
        List<string> uniqueNames = new List<string>();

        foreach (var controller in controllers)
        {
            string name = SerialCommsManager.Instance.GetMetaDataForController(controller).Name;
            if (uniqueNames.Contains(name))
            {
                int index = 1;
                // Doubling the braces makes string.Format treat them as literal text, so a name
                // such as a{b} becomes a{b}1 instead of causing a format error.
                string toFormat = name.Replace("{", "{{").Replace("}", "}}") + "{0}";
                string indexedName = string.Format(toFormat, index);
                while (uniqueNames.Contains(indexedName))
                {
                    index++;
                    indexedName = string.Format(toFormat, index);
                }
                uniqueNames.Add(indexedName);
            }
            else
            {
                uniqueNames.Add(name);
            }
        }

        return uniqueNames;
    }


    /// <summary>
    /// Turns curves already sorted by start time into command lines for one controller. Expects the
    /// command configuration to be CommandConfiguration_BottangoSerialAPI. With a non-BTOSS
    /// strategy, curves sharing a start time go into one sync wrapper when the controller allows
    /// sync curves; otherwise each curve is emitted on its own. BTOSS samples every curve at a
    /// fixed rate instead.
    /// </summary>
    static AnimationExportDataResultContainer GetStringForCurves(List<IMovementCurve> curves, List<IHardwareEffector> validEffectors, SerialController controller,
        bool escapeNewline, int? peerID = null, SerialController bridgeController = null)
    {

        AnimationExportDataResultContainer result = new AnimationExportDataResultContainer();

        var controllerMetaData = SerialCommsManager.Instance.GetMetaDataForController(controller);
        var commandConfig = controllerMetaData.GenerateCommandConfiguration(controller);
        var cfg = commandConfig as CommandConfiguration_BottangoSerialAPI;
        if (cfg.DriverCurveStrategy != BTO_STREAMING_STRATEGY.BTOSS)
        {

            if (controllerMetaData.communicationTypeMetaData.sharedSerialAPIMetadata != null && controllerMetaData.communicationTypeMetaData.sharedSerialAPIMetadata.allowSyncCurves)
            {
                // sort curves into their groups
                List<List<IMovementCurve>> groupedCurves = new List<List<IMovementCurve>>();
                // Splits the sorted list into runs of equal start time. Example: starts 0, 0, 250,
                // 250, 250, 900 give groups of 2, 3 and 1; lastStartTime starts at 0, so leading
                // curves at 0 join the first group.
                long lastStartTime = 0;
                var currentGroup = new List<IMovementCurve>();

                foreach (var curve in curves)
                {
                    if (curve.GetStartTimeInMS() != lastStartTime)
                    {
                        if (currentGroup.Count > 0)
                        {
                            groupedCurves.Add(currentGroup);
                            currentGroup = new List<IMovementCurve>();
                        }
                        lastStartTime = curve.GetStartTimeInMS();
                    }
                    currentGroup.Add(curve);
                }

                if (currentGroup.Count > 0)
                {
                    groupedCurves.Add(currentGroup);
                }

                foreach (var group in groupedCurves)
                {
                    if (group.Count == 1)
                    {
                        // Handle the first non-repeated element
                        IMovementCurve curve = group[0];
                        GetSingleCurveSerialString(curve, validEffectors, peerID, controller, escapeNewline, bridgeController, commandConfig, result);
                    }
                    else if (group.Count > 1)
                    {
                        // Wraps the set-curve commands of every valid effector in the group so
                        // they are sent as one synchronized command.
                        CommandIntent_SyncronizedCurveCommandWrapper commandIntent =
                            new CommandIntent_SyncronizedCurveCommandWrapper();

                        ISyncronizableExecutableCommandBase wrapperCmd = new ExecutableCommand_BottangoSerialAPISyncWrapper("Multi Btngo curves wrapper", commandIntent);
                        commandIntent.syncWrapperCommand = wrapperCmd;

                        // The wrapper is flagged as a relay-peer command before any commands are
                        // added.
                        if (peerID != null)
                        {
                            wrapperCmd.FlagAsRelayPeer(controller, bridgeController);
                        }

                        // The first converted curve's start time becomes the sort time for all of
                        // the wrapper's lines; a different start time is only logged, and the
                        // first time is kept.
                        long? curveAtTime = null;
                        int commandCount = 0;

                        IMovementCurve singleCurve = null;
                        foreach (var curve in group)
                        {

                            if (curve.HasHardwareEffectors() && curve.GetAnimatableDriver() != null)
                            {
                                foreach (IHardwareEffector hardwareEffector in curve.GetHardwareEffectors())
                                {
                                    ISerialCurve serialCurve = curve.GetAnimatableDriver().ConvertMovementCurveToSerialCurve(curve).CloneAndOffsetByTime(0);
                                    if (curveAtTime == null)
                                    {
                                        curveAtTime = serialCurve.StartTime;
                                    }
                                    else if (serialCurve.StartTime != curveAtTime)
                                    {
                                        Debug.LogError("Mismatched sync curve time error");
                                    }

                                    if (validEffectors.Contains(hardwareEffector) && serialCurve != null)
                                    {
                                        var serialCurveCommandIntent = serialCurve.GetSetCurveCommandIntent(hardwareEffector.GenerateSerialHardwareConfiguration(null));
                                        var command = serialCurveCommandIntent.GetNextExecutableCommand(SerialCommunicationType.Serial, commandConfig);
                                        wrapperCmd.AddCommand(command);
                                        commandCount++;
                                        singleCurve = curve;
                                    }
                                }
                            }
                        }

                        // If only one command passed the effector filter, the wrapper is dropped
                        // and that curve is emitted as a plain command; if none passed, the group
                        // produces nothing.
                        if (commandCount == 1)
                        {
                            if (singleCurve != null)
                            {
                                GetSingleCurveSerialString(singleCurve, validEffectors, peerID, controller, escapeNewline, bridgeController, commandConfig, result);
                            }

                        }
                        else if (commandCount > 1)
                        {
                            // The intent keeps returning wrapper commands until it returns null,
                            // and each is written through postSplitRaw. All of them share
                            // curveAtTime, so the stable sort keeps them in the order produced.
                            var wrapperCommand = commandIntent.GetNextExecutableCommand(SerialCommunicationType.Serial, commandConfig);
                            while (wrapperCommand != null)
                            {
                                if (peerID != null)
                                {
                                    // The peer ID is applied to each command the intent returns,
                                    // not once for the whole wrapper.
                                    wrapperCommand.SetIDAndFinalizePeerCmd("sR", (int)peerID, controlLoopDriver: null);
                                }


                                string dataString = ((ExecutableCommand_BottangoSerialAPISyncWrapper)wrapperCommand).postSplitRaw;
                                if (escapeNewline)
                                {
                                    dataString += "\\n";
                                }
                                else
                                {
                                    dataString += "\n";
                                }
                                result.AddResult(dataString, (long)curveAtTime, false);
                                wrapperCommand = commandIntent.GetNextExecutableCommand(SerialCommunicationType.Serial, commandConfig);
                            }
                        }
                    }
                }
            }
            else
            {
                //iterate through curves
                foreach (var curve in curves)
                {
                    // Without sync support, each curve is converted on its own and keeps its own
                    // start time.
                    GetSingleCurveSerialString(curve, validEffectors, peerID, controller, escapeNewline, bridgeController, commandConfig, result);
                }
            }
        }
        else
        {
            // BTOSS path: the timeline is sampled from 0 to the latest curve end, and every curve
            // active at a sample time gets a command for that time.
            long time = 0;
            // Latest end time over all curves. Example: curves 0+1000 and 500+2000 give 2500.
            long maximumTime = 0;
            foreach (var curve in curves)
            {
                if (curve.GetStartTimeInMS() + curve.GetDurrationInMS() > maximumTime)
                {
                    maximumTime = curve.GetStartTimeInMS() + curve.GetDurrationInMS();
                }
            }

            // The bound is inclusive: with a 20 ms step and a 2500 ms end this gives 126 samples,
            // 0 through 2500.
            while (time <= maximumTime)
            {
                foreach (var curve in curves)
                {
                    // A curve counts as active from its start through its end, both included, so a
                    // boundary sample can hit two consecutive curves.
                    if (time >= curve.GetStartTimeInMS() && time <= curve.GetStartTimeInMS() + curve.GetDurrationInMS() && curve.HasHardwareEffectors() && curve.GetAnimatableDriver() != null)
                    {
                        foreach (var effector in curve.GetHardwareEffectors())
                        {
                            ISerialCurve serialCurve = curve.GetAnimatableDriver().ConvertMovementCurveToSerialCurve(curve).CloneAndOffsetByTime(0);

                            if (validEffectors.Contains(effector) && serialCurve != null)
                            {
                                var serialCurveCommandIntent = serialCurve.GetSetCurveCommandIntent(effector.GenerateSerialHardwareConfiguration(null));
                                // The sample time is passed to the command intent; a null result
                                // or a failed cast skips that effector at this sample.
                                var command = serialCurveCommandIntent.GetNextExecutableCommand(SerialCommunicationType.Serial, commandConfig, time) as ExecutableCommand_BottangoSerialAPI;

                                if (command != null)
                                {
                                    if (peerID != null)
                                    {
                                        command.FlagAsRelayPeer(controller, bridgeController);
                                        command.SetIDAndFinalizePeerCmd("sR", (int)peerID, controlLoopDriver: null);
                                    }


                                    string dataString = command.Raw;
                                    if (escapeNewline)
                                    {
                                        dataString += "\\n";
                                    }
                                    else
                                    {
                                        dataString += "\n";
                                    }
                                    result.AddResult(dataString, time, false);
                                }
                            }
                        }
                    }
                }
                // The step uses integer division, so 30 Hz gives a 33 ms step.
                time += 1000 / commandConfig.InstantOnlyTargetHz;
            }
        }

        // Orders wrapper, single-curve and sampled lines together by time, since groups and single
        // curves were appended without regard to each other's times.
        result.Sort();

        return result;
    }

    /// <summary>
    /// Appends one set-curve command per hardware effector of the curve that is in validEffectors,
    /// converting the curve separately for each. Relay-peer commands are flagged with the bridge
    /// and finalized with the peer ID. Each entry is timed by the converted serial curve's start.
    /// </summary>
    static void GetSingleCurveSerialString(IMovementCurve curve, List<IHardwareEffector> validEffectors, int? peerID,
        SerialController controller, bool escapeNewline, SerialController bridgeController, ICommandConfiguration commandConfig, AnimationExportDataResultContainer result)
    {
        if (curve.HasHardwareEffectors() && curve.GetAnimatableDriver() != null)
        {
            foreach (IHardwareEffector hardwareEffector in curve.GetHardwareEffectors())
            {
                ISerialCurve serialCurve = curve.GetAnimatableDriver().ConvertMovementCurveToSerialCurve(curve).CloneAndOffsetByTime(0);

                if (validEffectors.Contains(hardwareEffector) && serialCurve != null)
                {
                    var serialCurveCommandIntent = serialCurve.GetSetCurveCommandIntent(hardwareEffector.GenerateSerialHardwareConfiguration(null));
                    var command = serialCurveCommandIntent.GetNextExecutableCommand(SerialCommunicationType.Serial, commandConfig) as ExecutableCommand_BottangoSerialAPI;

                    if (peerID != null)
                    {
                        command.FlagAsRelayPeer(controller, bridgeController);
                        command.SetIDAndFinalizePeerCmd("sR", (int)peerID, controlLoopDriver: null);
                    }

                    string dataString = command.Raw;
                    if (escapeNewline)
                    {
                        dataString += "\\n";
                    }
                    else
                    {
                        dataString += "\n";
                    }
                    // Uses the converted serial curve's start time, not the movement curve's, as
                    // the sort key.
                    result.AddResult(dataString, serialCurve.StartTime, false);
                }
            }
        }
    }

    /// <summary>
    /// Clip length in milliseconds, computed from its frame count and FPS. Used as the minimum
    /// sequence duration and as the start offset of the loop-back jog.
    /// </summary>
    public static long GetAnimationDurationInMs(BotAnimationClip clip)
    {
        return AnimationTimeUtils.FrameToMS(clip.durationInFrames, clip.FPS);
    }


}
