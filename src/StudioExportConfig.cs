using System.Collections.Generic;
using JalveVio.Bottango;

/// <summary>
/// What to export: the format, the clip played first and the clips to play, each looping or not.
/// </summary>
public class StudioExportConfig
{
    public enum Format
    {
        code,
        json,
        sd
    }

    public class PlaybackClipSetting
    {
        public BotAnimationClip clip;
        public bool loop;
    }

    public Format format;
    public BotAnimationClip startingClip;
    public List<PlaybackClipSetting> playbackClipSettings = new List<PlaybackClipSetting>();

    public List<BotAnimationClip> GetSelectedClips()
    {
        return playbackClipSettings.ConvertAll(setting => setting.clip);
    }
}
