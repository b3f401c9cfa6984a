/*
 * Converts frames to whole milliseconds. For example, 1 frame at 30 fps rounds 33.3 to 33.
 */
using System;

namespace JalveVio.Bottango.Movement
{
    public static class AnimationTimeUtils
    {
        public static long FrameToMS(int frames, int fps)
        {
            return (long)Math.Round(frames * 1000.0 / fps);
        }
    }
}
