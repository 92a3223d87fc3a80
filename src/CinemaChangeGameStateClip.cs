/*
 * Applies one chosen gameplay-state change when a cinema clip starts: it toggles the CameraFollow
 * script on the MainCamera-tagged object, the race HUD object, the player's PlayerPlaneController,
 * or the AIController on every Npc-tagged plane. OnStartClip dispatches on ChangeAction to a pair
 * of enable/disable helpers. Each helper looks its target up fresh through the Get lookups, so
 * nothing is cached between calls. OnUpdateClip returns true straight away, the value the other
 * clips return once they are done, so the change is a single action and is not held over the
 * clip's length.
 */
using System;
using UnityEngine;

[Serializable]
public class CinemaChangeGameStateClip : CinemaClipBase
{
    /// <summary>
    /// Enable and Disable values pair up per system; None has no case in OnStartClip, so a clip
    /// left at None does nothing.
    /// </summary>
    public enum ChangeType
    {
        None = 0,
        EnableGameCameraControl = 1,
        DisableGameCameraControl = 2,
        EnableRaceHud = 3,
        DisableRaceHud = 4,
        EnablePlayerControl = 5,
        DisablePlayerControl = 6,
        EnableNpcAI = 7,
        DisableNpcAI = 8,
    }

    public ChangeType ChangeAction;

    /// <summary>
    /// Runs once, before the type is first used, and registers the clip's descriptor with its
    /// editor name and tooltip in CinemaClipRegistry.
    /// </summary>
    static CinemaChangeGameStateClip()
    {
        CinemaClipDescriptor descriptor = CreateDescriptor<CinemaChangeGameStateClip>();
        descriptor.UiName = "Change Game State";
        descriptor.Tooltip = "Changes the state of the game";

        CinemaClipRegistry.RegisterClipType(descriptor);
    }

    protected override void OnStartClip(CinemaMode mode)
    {
        switch (ChangeAction)
        {
            case ChangeType.EnableGameCameraControl:
                EnableGameCameraControl();
                break;
            case ChangeType.DisableGameCameraControl:
                DisableGameCameraControl();
                break;
            case ChangeType.EnableRaceHud:
                EnableRaceHud();
                break;
            case ChangeType.DisableRaceHud:
                DisableRaceHud();
                break;
            case ChangeType.EnablePlayerControl:
                EnablePlayerControl();
                break;
            case ChangeType.DisablePlayerControl:
                DisablePlayerControl();
                break;
            case ChangeType.EnableNpcAI:
                EnableNpcAI();
                break;
            case ChangeType.DisableNpcAI:
                DisableNpcAI();
                break;
        }
    }

    /// <summary>
    /// Nothing changes over time; the whole effect was applied in OnStartClip.
    /// </summary>
    protected override bool OnUpdateClip(CinemaMode mode)
    {
        return true;
    }

    private void EnableGameCameraControl()
    {
        // A missing camera object or script has already been logged by the lookup, so a null here
        // just skips the change.
        CameraFollow camFollow = GetMainCameraScript();
        if (camFollow != null)
        {
            camFollow.enabled = true;
        }
    }

    private void DisableGameCameraControl()
    {
        CameraFollow camFollow = GetMainCameraScript();
        if (camFollow != null)
        {
            camFollow.enabled = false;
        }
    }

    private void EnableRaceHud()
    {
        GameObject go = GetRaceHudObject();
        if (go != null)
        {
            // SetActive switches the whole HUD object and its children, not a single component.
            go.SetActive(true);
        }
    }

    private void DisableRaceHud()
    {
        GameObject go = GetRaceHudObject();
        if (go != null)
        {
            go.SetActive(false);
        }
    }

    private void EnablePlayerControl()
    {
        PlayerPlaneController playerController = GetPlayerScript();
        if (playerController != null)
        {
            playerController.enabled = true;
        }
    }

    private void DisablePlayerControl()
    {
        PlayerPlaneController playerController = GetPlayerScript();
        if (playerController != null)
        {
            playerController.enabled = false;
        }
    }

    private void EnableNpcAI()
    {
        if (PlaneManager.Instance)
        {
            // Walks indices 0 to PlaneCount - 1; planes without the Npc tag are left untouched.
            var count = PlaneManager.Instance.PlaneCount;
            for (int i = 0; i < count; ++i)
            {
                PlaneController plane = null;
                PlaneManager.Instance.GetPlaneAtIndex(i, out plane);

                // Unity's bool test on plane is false both for null and for a destroyed object.
                if (plane && plane.CompareTag("Npc"))
                {
                    var ai = plane.gameObject.GetComponent<AIController>();
                    ai.enabled = true;
                }
            }
        }
    }

    private void DisableNpcAI()
    {
        if (PlaneManager.Instance)
        {
            var count = PlaneManager.Instance.PlaneCount;
            for (int i = 0; i < count; ++i)
            {
                PlaneController plane = null;
                PlaneManager.Instance.GetPlaneAtIndex(i, out plane);

                if (plane && plane.CompareTag("Npc"))
                {
                    var ai = plane.gameObject.GetComponent<AIController>();
                    ai.enabled = false;
                }
            }
        }
    }

    private GameObject GetMainCameraObject()
    {
        GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
        // The error is logged, but null is still returned and each caller checks it before use.
        if (!go)
        {
            Debug.LogError("GameObject with tag 'MainCamera' not found!");
        }

        return go;
    }

    /// <summary>
    /// Returns null, after logging, when either the tagged camera object or its CameraFollow
    /// component is missing.
    /// </summary>
    private CameraFollow GetMainCameraScript()
    {
        CameraFollow cameraScript = null;

        var go = GetMainCameraObject();
        if (go != null)
        {
            cameraScript = go.GetComponent<CameraFollow>();
            if (!cameraScript)
            {
                Debug.LogError("CameraFollow script not found!");
            }
        }

        return cameraScript;
    }

    private GameObject GetRaceHudObject()
    {
        // Looks up the HudRace-tagged object through Helpers, passing the Game singleton's
        // transform.
        return Helpers.FindGameObjectWithTag("HudRace", Game.Instance.transform, true);
    }

    private GameObject GetPlayerObject()
    {
        GameObject go = null;
        
        // Without a PlaneManager instance, the player object, and so the player script, comes back
        // null.
        if (PlaneManager.Instance)
        {
            go = PlaneManager.Instance.Player.gameObject;
        }

        return go;
    }

    /// <summary>
    /// Unlike the camera lookup, a missing PlayerPlaneController is not logged; the caller just
    /// gets null.
    /// </summary>
    private PlayerPlaneController GetPlayerScript()
    {
        PlayerPlaneController script = null;

        var go = GetPlayerObject();
        if (go != null)
        {
            script = go.GetComponent<PlayerPlaneController>();
        }

        return script;
    }
}
