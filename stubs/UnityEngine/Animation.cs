// Stand-in for the Unity engine's legacy Animation: clips and their states are kept; playing is state only.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length = 1.0f;
	}

	public class AnimationState
	{
		internal AnimationClip mClip;
		internal bool mPlaying;
		/// <summary>
		/// Nothing in this stub moves time on, while Unity advances it by speed each frame as the
		/// state plays.
		/// </summary>
		public float time;
		public float speed = 1.0f;
		public float weight;
		public bool enabled;
		public WrapMode wrapMode = WrapMode.Once;

		public float length { get { return mClip.length; } }

		public float normalizedTime
		{
			get { return length > 0.0f ? time / length : 0.0f; }
			set { time = value * length; }
		}
	}

	public class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationState> mStates = new Dictionary<string, AnimationState>();

		public AnimationClip clip;

		public AnimationState this[string name]
		{
			get
			{
				if (clip != null && name == clip.name && !mStates.ContainsKey(name)) AddClip(clip, name);
				AnimationState state;
				return mStates.TryGetValue(name, out state) ? state : null;
			}
		}

		public void AddClip(AnimationClip animClip, string newName) { mStates[newName] = new AnimationState { mClip = animClip }; }

		public void RemoveClip(string clipName) { mStates.Remove(clipName); }

		public AnimationClip GetClip(string name)
		{
			AnimationState state = this[name];
			return state != null ? state.mClip : null;
		}

		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState other in mStates.Values) other.mPlaying = false;
			state.mPlaying = state.enabled = true;
			state.weight = 1.0f;
			return true;
		}

		/// <summary>
		/// Switches at once with no fade, unlike Unity, whose CrossFade blends weights over 0.3
		/// seconds by default.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.mPlaying;
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state == null) return;
			state.mPlaying = state.enabled = false;
			state.time = 0.0f;
		}

		public void Stop()
		{
			foreach (string name in new List<string>(mStates.Keys)) Stop(name);
		}

		/// <summary>
		/// Does nothing here, while Unity applies the current animation states to the object.
		/// </summary>
		public void Sample() { }
	}

	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	// Evaluates linearly between keys and holds the end values outside them.
	public class AnimationCurve
	{
		private readonly Keyframe[] mKeys;

		public AnimationCurve(params Keyframe[] keys) { mKeys = keys; }

		public float Evaluate(float time)
		{
			if (mKeys.Length == 0) return 0.0f;
			if (time <= mKeys[0].time) return mKeys[0].value;
			for (int i = 1; i < mKeys.Length; ++i)
			{
				if (time <= mKeys[i].time)
				{
					Keyframe a = mKeys[i - 1], b = mKeys[i];
					return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
				}
			}
			return mKeys[mKeys.Length - 1].value;
		}
	}
}
