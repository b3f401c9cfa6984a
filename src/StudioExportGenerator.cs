/*
 * Build gathers the controllers and effectors used by the selected clips, drops relay peers and
 * names the remaining controllers uniquely. For each controller it assembles the setup and the
 * per-clip command containers, merging in those of the peers it bridges, and hands the finished
 * strings to the subclass's AddController, which writes entries into files. GetFiles returns that
 * same dictionary, so it is complete only after Build.
 */
using System.Collections.Generic;
using System.Linq;
using BotTangoSerial;
using JalveVio.Bottango;

/// <summary>
/// The streams every format holds: per controller its setup and each selected clip's commands,
/// starting clip first, with the loop return where the clip loops. A relay peer is not exported alone:
/// its streams, wrapped with its id, are merged into its bridge's, ids in the bridge's registration
/// order.
/// </summary>
public abstract class StudioExportGenerator : IStudioExportGenerator
{
    /// <summary>
    /// Keys are output paths chosen by the subclass. Because Dictionary.Add throws on a repeated
    /// key, a second Build on the same instance with the same controllers throws.
    /// </summary>
    protected readonly Dictionary<string, string> files = new Dictionary<string, string>();

    /// <summary>
    /// Passed to every StudioExport command call for both the bridge and its peers, so all streams
    /// in one format are escaped alike.
    /// </summary>
    protected abstract bool EscapeNewline { get; }

    protected abstract void AddController(string controllerName, string setup, List<(string clipName, string commands)> clips);

    public Dictionary<string, string> GetFiles()
    {
        return files;
    }

    public virtual void Build(StudioExportConfig exportConfig)
    {
        var controllersToEffectors = StudioExport.GetDriversAndEffectorsForAnimations(exportConfig.GetSelectedClips());
        // Relay peers stay as keys in controllersToEffectors and are exported only through their
        // bridge in the loop below.
        List<SerialController> controllers = controllersToEffectors.Keys.Where(controller => !SerialCommsManager.Instance.GetMetaDataForController(controller).IsRelayPeer()).ToList();
        // Names line up with controllers by index, and i is used for both below.
        List<string> controllerNames = StudioExport.GetUniqueControllerNames(controllers);
        // OrderBy is a stable sort, so only the starting clip moves. With clips A, B, C and
        // starting clip B, the order is B, A, C; if the starting clip is not among the settings,
        // the order is unchanged.
        var clipSettings = exportConfig.playbackClipSettings.OrderBy(setting => setting.clip == exportConfig.startingClip ? 0 : 1).ToList();

        for (int i = 0; i < controllers.Count; i++)
        {
            SerialController controller = controllers[i];
            // Peers get ids 0, 1, 2 in the key order of controllersToEffectors. A controller that
            // bridges nothing gets an empty map, and the peer loops below do nothing.
            Dictionary<SerialController, int> peersToID = new Dictionary<SerialController, int>();
            foreach (SerialController peer in controllersToEffectors.Keys)
            {
                if (SerialCommsManager.Instance.GetMetaDataForController(peer).GetBridgeController() == controller)
                {
                    peersToID.Add(peer, peersToID.Count);
                }
            }

            var setup = StudioExport.GetSetupCommandString(exportConfig, controllersToEffectors, controller, EscapeNewline);
            foreach (SerialController peer in peersToID.Keys)
            {
                // The peer's setup is built with its id and its bridge, then merged after the
                // bridge's own setup, in id order.
                setup.Merge(StudioExport.GetSetupCommandString(exportConfig, controllersToEffectors, peer, EscapeNewline, peersToID, controller));
            }

            var clips = new List<(string clipName, string commands)>();
            foreach (var setting in clipSettings)
            {
                // Null peer id and bridge mark the controller's own stream.
                var commands = GetClipCommands(setting, controllersToEffectors[controller], controller, null, null);
                foreach (SerialController peer in peersToID.Keys)
                {
                    // Each peer's clip commands are merged in id order after the bridge's. Every
                    // peer is a key of controllersToEffectors, so this lookup succeeds.
                    commands.Merge(GetClipCommands(setting, controllersToEffectors[peer], peer, peersToID[peer], controller));
                }
                clips.Add((setting.clip.name, commands.ToString()));
            }
            AddController(controllerNames[i], setup.ToString(), clips);
        }
    }

    /// <summary>
    /// A looping clip gets its loop return commands merged after its animation commands. A
    /// non-looping clip gets only the animation commands.
    /// </summary>
    StudioExport.AnimationExportDataResultContainer GetClipCommands(StudioExportConfig.PlaybackClipSetting setting, List<IHardwareEffector> effectors, SerialController controller, int? peerID, SerialController bridge)
    {
        var commands = StudioExport.GetAnimationCommandString(setting.clip, effectors, controller, EscapeNewline, peerID, bridge);
        if (setting.loop)
        {
            commands.Merge(StudioExport.GetAnimationLoopCommandString(setting.clip, effectors, controller, EscapeNewline, peerID, bridge));
        }
        return commands;
    }
}
