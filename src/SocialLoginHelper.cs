using UnityEngine;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class SocialLoginHelper : MonoBehaviour 
{
    private const string SOCIAL_AUTOLOGIN = "Social.AutoLogin";

    private bool bStarted = false;

    public UIButton[] mSignInButtons;
    public UIButton[] mSignOutButtons;
    public GameObject[] mOnSignInEnable;
    public GameObject[] mOnSignInDisable;

    void Start()
    {
        if (Social.localUser.authenticated)
        {
            OnSignIn();
        }
        else if (IsAutoLoginEnabled())
        {
            // Flag 0 signs in silently without opening the leaderboards.
            SignIn(0);
        }
        else
        {
            // Clears the stored flag and puts the UI into the signed-out layout.
            SignOut();
        }

        bStarted = true;
    }

    void SignInButtons(bool enable)
    {
        for (int i = 0; i < mSignInButtons.Length; i++)
        {
            if(null != mSignInButtons[i])
            {
                mSignInButtons[i].isEnabled = enable;
                mSignInButtons[i].gameObject.SetActive(enable);
            }
        }
    }

    void SignOutButtons(bool enable)
    {
        for (int i = 0; i < mSignOutButtons.Length; i++)
        {
            if (null != mSignOutButtons[i])
            {
                mSignOutButtons[i].isEnabled = enable;
                mSignOutButtons[i].gameObject.SetActive(enable); 
            }
        }
    }

    /// <summary>
    /// Runs after focus returns, for example from the sign-in or leaderboard overlay; the
    /// half-second delay gives the authentication status time to settle before it is read.
    /// </summary>
    IEnumerator VerifyAuthentication()
    {
        // Wait until player get focus again and get authentication status
        yield return new WaitForSeconds(0.5f);
        // The stored auto-login flag follows the real status, so signing out from the external UI
        // stops auto-login on the next start.
        SetAutoLoginEnabled(Social.localUser.authenticated);
        if (Social.localUser.authenticated)
        {
            OnSignIn();
        }
        else
        {
            OnSignOut();
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Skips focus events that arrive before Start has chosen the initial sign-in path.
        if (bStarted)
        {
            if (hasFocus)
            {
                StartCoroutine("VerifyAuthentication");
            }
        }
    }

    public bool IsAutoLoginEnabled()
    {
        return (1 == PlayerPrefs.GetInt(SOCIAL_AUTOLOGIN, 0));
    }

    public void ShowLeaderboardUI()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(GPGSIds.leaderboard_track01_best_time, LeaderboardTimeSpan.AllTime, null);
    }

    public void ShowAchievementsUI()
    {
        Social.ShowAchievementsUI();
    }

    public void SignInAndShowLeaderboards()
    {
        SignIn(1);
    }

    /// <summary>
    /// This function is the one that should be passed to the login button
    /// and it can be trigger to sign in the user.
    /// </summary>
    /// <param name="flag">Argument for specifying what to do on success
    /// 0x00 - No Action, 0x01 - Show Leaderboards</param>
    public void SignIn(int flag)
    {
        // The Play Games platform must be activated before Social.localUser refers to it.
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                // The flag is passed along, so 1 opens the best-time leaderboard once sign-in
                // succeeds.
                OnSignIn(flag);
            }
            else
            {
                OnSignOut();
            }
        });
    }

    void OnSignIn()
    {
        OnSignIn(0);
    }

    void OnSignIn(int flag)
    {
        SetAutoLoginEnabled(true);
        SignInButtons(false);
        SignOutButtons(true);
        
        // If signed in, always enable 'on sign in' enable disable objects
        for (int i = 0; i < mOnSignInEnable.Length; i++)
        {
            if(null != mOnSignInEnable[i])
                mOnSignInEnable[i].SetActive(true);
        }

        for (int i = 0; i < mOnSignInDisable.Length; i++)
        {
            if (null != mOnSignInDisable[i])
                mOnSignInDisable[i].SetActive(false);
        }

        if (flag == 1)
        {
            ShowLeaderboardUI();
        }
    }

    public void SignOut()
    {
        SetAutoLoginEnabled(false);
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
        OnSignOut();
    }

    void OnSignOut()
    {
        // The sign-out buttons are hidden in the signed-out state.
        SignOutButtons(false);
        SignInButtons(true);

        // Enable/disable when signed out
        for (int i = 0; i < mOnSignInEnable.Length; i++)
        {
            if (null != mOnSignInEnable[i])
                mOnSignInEnable[i].SetActive(false);
        }

        for (int i = 0; i < mOnSignInDisable.Length; i++)
        {
            if (null != mOnSignInDisable[i])
                mOnSignInDisable[i].SetActive(true);
        }
    }

    void SetAutoLoginEnabled(bool bEnable)
    {
        int iEnabled = bEnable ? 1 : 0;
        // Writes only on change, to avoid needless PlayerPrefs writes.
        if (IsAutoLoginEnabled() != bEnable)
        {
            PlayerPrefs.SetInt(SOCIAL_AUTOLOGIN, iEnabled);
        }
    }

    /// <summary>
    /// To be used inside UIButtonDisableGameObject on the game object that is
    /// to be enable/disable depending on sign in/sign out.
    /// </summary>
    public bool IsSignedIn()
    {
        return Social.localUser.authenticated;
    }
}
