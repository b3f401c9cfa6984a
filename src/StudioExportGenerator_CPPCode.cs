using System.Collections.Generic;

/// <summary>
/// A C++ header per controller, holding its setup and each clip's commands as string literals.
/// </summary>
public class StudioExportGenerator_CPPCode : StudioExportGenerator
{
    protected override bool EscapeNewline => true;

    protected override void AddController(string controllerName, string setup, List<(string clipName, string commands)> clips)
    {
        string code = $"// {controllerName}\nconst char SETUP_CHAR_ARRAY[] = \"{setup}\";\n";
        for (int i = 0; i < clips.Count; i++)
        {
            code += $"// {clips[i].clipName}\nconst char ANIMATION_{i}_CHAR_ARRAY[] = \"{clips[i].commands}\";\n";
        }
        files.Add(controllerName + "_AnimationData.h", code);
    }
}
