/*
 * Keeps the scene's animation clips. Instance searches the scene on every access and returns null
 * when no AnimationManager exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalveVio.Bottango
{
    public class AnimationManager : MonoBehaviour
    {
        public static AnimationManager Instance => FindObjectOfType<AnimationManager>();

        public List<BotAnimationClip> animationClips = new List<BotAnimationClip>();
    }
}
