/*
 * Returns the length in seconds of the first controller clip whose name matches exactly, or 0 when
 * the animator, its controller or the clip is missing.
 */
using UnityEngine;

namespace SoltaVex.Core
{
	public static class RuntimeAnimatorExtensions
	{
		public static float GetClipLength(this Animator animator, string clipName)
		{
			if (animator == null || animator.runtimeAnimatorController == null) return 0f;

			AnimationClip[] clips = animator.runtimeAnimatorController.animationClips;

			foreach (AnimationClip clip in clips)
				if (clip.name == clipName) return clip.length;

			return 0f;
		}
	}
}
