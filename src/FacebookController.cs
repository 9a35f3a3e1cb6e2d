/*
 * Keeps the Facebook widget in step with login state every frame. It raises the static change
 * callback when login flips and shows the log-in button only while logged out. It also feeds the
 * current user id to the profile picture, which is shown only once loaded.
 */
using UnityEngine;

public class FacebookController : MonoBehaviour
{
    public UIButtonMessage logInButton;
    public UIButtonMessage logOutButton;
    public FBProfilePic profilePic;

    public delegate void OnFacebookLogInStatusChanged(bool newState);
    public static OnFacebookLogInStatusChanged onFacebookLogInStatusChanged;

    bool wasLoggedIn;

    void Start()
    {
        logInButton.target = gameObject;
        logInButton.functionName = "OnLogIn";

        // Only one button is used; the log-in button is hidden, not swapped, once the user is
        // logged in.
        Destroy(logOutButton.gameObject);
        wasLoggedIn = UnitySocial.FB_IsLoggedIn();
    }

    void Update()
    {
        bool isLoggedIn = UnitySocial.FB_IsLoggedIn();

        if (isLoggedIn != wasLoggedIn && onFacebookLogInStatusChanged != null)
        {
            onFacebookLogInStatusChanged(isLoggedIn);
        }

        if (logInButton.gameObject.activeSelf && isLoggedIn)
        {
            logInButton.gameObject.SetActive(false);
        }
        else if (!logInButton.gameObject.activeSelf && !isLoggedIn)
        {
            logInButton.gameObject.SetActive(true);
        }

        // When logged out the id comes back as 0, which SetFBID ignores.
        profilePic.SetFBID(UnitySocial.FB_GetUserFBID().ToString());

        if (profilePic.gameObject.activeSelf != profilePic.loaded)
        {
            profilePic.gameObject.SetActive(profilePic.loaded);
        }

		wasLoggedIn = isLoggedIn;
    }

    void OnLogIn(GameObject clickedButton)
    {
        UnitySocial.FB_LogIn();
    }
}
