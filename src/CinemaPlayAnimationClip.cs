/*
 * Plays a named AnimationClip on the first Animation component found on the actor or its children,
 * with the animation time driven by the cinema timeline. On start it syncs AnimClip with
 * AnimClipName, adding the clip to the Animation component if it is missing, then starts it
 * forward or in reverse by play or cross-fade. Each update overwrites the animation time from the
 * clip time, so scrubbing and skipping land on matching frames. When the clip is done, the end
 * action is applied and any clip added during sync is removed. Reset and abort stop the animation
 * and pose the actor at its first frame.
 */
using System;
using UnityEngine;

[Serializable]
public class CinemaPlayAnimationClip : CinemaClipBase
{
    public enum AnimationMode
    {
        Forward = 0,
        Reverse = 1,
    }

    public enum StartAction
    {
        CrossFade = 0,
        Play = 1,
    }

    public enum EndAction
    {
        Stop = 0,
        HoldLastFrame = 1,
        Loop = 2,
    }

    public CinemaObject Actor = new CinemaObject();
    public bool AutoDuration;
    public AnimationClip AnimClip;
    public string AnimClipName;
    public AnimationMode AnimPlayMode;
    public StartAction AnimStartAction;
    public EndAction AnimEndAction;

    static CinemaPlayAnimationClip()
    {
        CinemaClipDescriptor descriptor = CreateDescriptor<CinemaPlayAnimationClip>();
        descriptor.UiName = "Play Animation";
        descriptor.Tooltip = "Plays an animation on an object";

        CinemaClipRegistry.RegisterClipType(descriptor);
    }

    /// <summary>
    /// Converts the animation's length to frames so the clip can match it; with no AnimClip, the
    /// current Duration is kept.
    /// </summary>
    public override int CalculateAutoDuration()
    {
        int duration = Duration;
        if (AnimClip != null)
        {
            duration = Cinema.SecondsToFrames(AnimClip.length);
        }
        return duration;
    }

    /// <summary>
    /// Exposes one asset field by field name: AnimClip holds the asset and AnimClipName its name,
    /// and the index argument is ignored.
    /// </summary>
    public override int NumAssetProperties()
    {
        return 1;
    }

    public override string GetAssetProperty(int index)
    {
        return "AnimClip";
    }

    public override string GetAssetNameProperty(int index)
    {
        return "AnimClipName";
    }

    protected override void OnStartClip(CinemaMode mode)
    {
        SyncAnimClip();
        if (mAnimation != null && AnimClip != null)
        {
            StartAnimation();
        }
    }

    protected override bool OnUpdateClip(CinemaMode mode)
    {
        bool clipDone = base.OnUpdateClip(mode);
        if ((mAnimation != null) && (AnimClip != null))
        {
            // The time is set on every update instead of being left to the Animation component's
            // own clock, so the pose follows the clip time.
            UpdateAnimTimeManually();
            if (clipDone == true)
            {
                EndAnimation(mode);
            }
            else
            {
                if (mode == CinemaMode.Skip)
                {
                    UpdateAnimTimeManually();
                }
            }
        }

        return clipDone;
    }

    protected override void OnResetClip()
    {
        base.OnResetClip();
        if ((mAnimation != null) && (AnimClip != null))
        {
            ResetAnimation();
        }
    }

    protected override void OnAbortClip()
    {
        base.OnAbortClip();
        if ((mAnimation != null) && (AnimClip != null))
        {
            ResetAnimation();
        }
    }

    private void InitAnimation()
    {
        // Cleared first so that a component from an earlier actor is never reused.
        mAnimation = null;
        if (Actor != null)
        {
            GameObject go = Actor.GameObject;
            if (go != null)
            {
                mAnimation = go.GetComponentInChildren<Animation>();
            }
            else
            {
                Debug.LogError("Actor gameobject does not exist in clip: " + Name);
            }
        }
    }

    private void SyncAnimClip()
    {
        InitAnimation();      // make sure we're dealing with current animation

        if (AnimClip != null)
        {
            // Add clip from resources if not already there.
            if (mAnimation != null && mAnimation.GetClip(AnimClip.name) == null)
            {
                mAnimation.AddClip(AnimClip, AnimClip.name);
                // Marks the clip as added here, so that EndAnimation removes it again and the
                // Animation component is left as it was found.
                mAnimationClipAddedOnSync = true;
            }
            AnimClipName = AnimClip.name;
        }
        else if (mAnimation != null)
        {
            AnimClip = mAnimation.GetClip(AnimClipName);
        }
    }

    private void StartAnimation()
    {
        AnimationState animState = mAnimation[AnimClipName];
        if (animState == null)
        {
            Debug.LogError("Animation clip with name " + AnimClipName + " does not exist!");
            return;
        }
        // Stopping first means the start below begins from the time and speed set here.
        if (mAnimation.IsPlaying(AnimClipName))
        {
            mAnimation.Stop(AnimClipName);
        }
        switch (AnimPlayMode)
        {
            case AnimationMode.Forward:
                animState.speed = 1.0f;
                animState.time = 0.0f;
                break;
            case AnimationMode.Reverse:
                animState.speed = -1.0f;
                animState.time = AnimClip.length;
                break;
        }

        // Setup end action
        if (AnimEndAction == EndAction.HoldLastFrame)
        {
            // WrapMode.Once stops the state when it reaches the end, while ClampForever keeps
            // showing the final frame; other wrap modes are left as they are.
            if (animState.wrapMode == WrapMode.Once)
            {
                animState.wrapMode = WrapMode.ClampForever;
            }
        }

        // Start animation playing
        switch (AnimStartAction)
        {
            case StartAction.CrossFade:
                mAnimation.CrossFade(AnimClipName);
                break;
            case StartAction.Play:
                mAnimation.Play(AnimClipName);
                break;
        }
    }

    private void EndAnimation(CinemaMode mode)
    {
        // Nothing to apply if the animation has already stopped, for example after a non-looping
        // animation ran out.
        if (mAnimation.IsPlaying(AnimClipName))
        {
            if (mode != CinemaMode.Skip)
            {
                switch (AnimEndAction)
                {
                    case EndAction.Stop:
                        mAnimation.Stop(AnimClipName);
                        break;
                    case EndAction.HoldLastFrame:
                        AnimationState state = mAnimation[AnimClipName];
                        state.speed = 0.0f;
                        break;
                    case EndAction.Loop:
                        // leave it alone here
                        break;
                }
            }
            else
            {
                // when skipping, update last frame
                AnimationState state = mAnimation[AnimClipName];
                state.speed = 0.0f;
            }
        }
        // Only a clip this class added in SyncAnimClip is removed; clips that came with the
        // Animation component stay.
        if (mAnimationClipAddedOnSync)
        {
            mAnimation.RemoveClip(AnimClip.name);
            mAnimationClipAddedOnSync = false;
        }
    }

    private void ResetAnimation()
    {
        AnimationState animState = mAnimation[AnimClipName];
        if (animState != null)
        {
            mAnimation.Stop(AnimClipName);
            if (AnimPlayMode == AnimationMode.Reverse)
            {
                animState.time = animState.length;
                animState.speed = -1.0f;
            }
            else
            {
                animState.time = 0.0f;
                animState.speed = 1.0f;
            }

            // Make it apply the current frame.
            animState.weight = 1.0f;
            // The state is enabled only long enough for Sample to pose the actor at the reset
            // time, then disabled so that it does not play.
            animState.enabled = true;
            mAnimation.Sample();
            animState.enabled = false;
        }
    }

    /// <summary>
    /// Floor-based remainder, so the result stays in [0, b) for positive b even when a is negative:
    /// a = -1 and b = 3 give 2.
    /// </summary>
    private float FloatModulus(float a, float b)
    {
        return a - Mathf.Floor(a / b) * b;
    }

    // helper that explicitly sets the anim time from the clip time
    private void UpdateAnimTimeManually()
    {
        AnimationState animState = mAnimation[AnimClipName];
        if (animState != null)
        {
            // Clip time past the animation length wraps around; for example, 5 s into a 2 s clip
            // gives 1 s. At the clip's end, a whole number of lengths shows the last frame.
            float clipTime = Mathf.Min(ClipTime, DurationInSeconds);
            float time = FloatModulus(clipTime, AnimClip.length);
            if (time == 0.0f && clipTime >= DurationInSeconds)
                time = AnimClip.length;
            // Reverse mirrors the time: 0.5 s into a 2 s animation shows the frame at 1.5 s.
            if (AnimPlayMode == AnimationMode.Reverse)
            {
                time = AnimClip.length - time;
            }
            animState.time = time;
        }
    }

    private Animation mAnimation;
    private bool mAnimationClipAddedOnSync = false;
    private string AnimClipPath;
}
