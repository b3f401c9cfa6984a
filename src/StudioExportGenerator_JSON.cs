/*
 * AddController only collects each controller as an anonymous object during base.Build. Build then
 * serializes them all at once into a single animations.json entry.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// One JSON document, animations.json: each controller's name, setup and clips' commands.
/// </summary>
public class StudioExportGenerator_JSON : StudioExportGenerator
{
    readonly List<object> controllers = new List<object>();

    protected override bool EscapeNewline => false;

    protected override void AddController(string controllerName, string setup, List<(string clipName, string commands)> clips)
    {
        controllers.Add(new { name = controllerName, setup, clips = clips.ConvertAll(clip => new { name = clip.clipName, clip.commands }) });
    }

    public override void Build(StudioExportConfig exportConfig)
    {
        base.Build(exportConfig);
        // Runs after base.Build so that every controller is present. The JSON property names come
        // from the anonymous types: name, setup and clips, each clip holding name and commands.
        files.Add("animations.json", JsonConvert.SerializeObject(new { controllers }, Formatting.Indented));
    }
}
