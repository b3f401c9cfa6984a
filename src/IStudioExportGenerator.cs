using System.Collections.Generic;

public interface IStudioExportGenerator
{
    void Build(StudioExportConfig exportConfig);

    /// <summary>
    /// What Build made: each file's name and text.
    /// </summary>
    Dictionary<string, string> GetFiles();
}
