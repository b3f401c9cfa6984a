using System.Collections.Generic;

/// <summary>
/// Plain text files for a controller's SD card: a folder per controller, with setup.txt and one
/// numbered file per clip in play order.
/// </summary>
public class StudioExportGenerator_SDCard : StudioExportGenerator
{
    protected override bool EscapeNewline => false;

    protected override void AddController(string controllerName, string setup, List<(string clipName, string commands)> clips)
    {
        files.Add(controllerName + "/setup.txt", setup);
        for (int i = 0; i < clips.Count; i++)
        {
            files.Add($"{controllerName}/{i}.txt", clips[i].commands);
        }
    }
}
