using System.Collections;
using UnityEngine;

public class FBProfilePic : MonoBehaviour
{
    public bool autoDisableIfNotLoaded;

    UITexture texture;
    string fbid;
    bool loading;
    bool _loaded;

    /// <summary>
    /// Counts as loaded only while the user is also logged in to Facebook.
    /// </summary>
    public bool loaded
    {
        private set { _loaded = value; }
        get { return _loaded && UnitySocial.FB_IsLoggedIn(); }
    }

    void Awake()
    {
        texture = GetComponent<UITexture>();
        loading = loaded = false;
    }

    void Update()
    {
        if (autoDisableIfNotLoaded && (texture.enabled != loaded))
        {
            texture.enabled = loaded;
        }
    }

    public void SetFBID(string inFBID)
    {
        // An empty id or "0" means no user, which is what FB_GetUserFBID returns when logged out.
        if (string.IsNullOrEmpty(inFBID) || inFBID == "0") return;

        // Loading starts only for a new id or when nothing is loaded or loading, so it is safe to
        // call every frame.
        if ((!loading && !loaded) || inFBID != fbid)
        {
            fbid = inFBID;
            loaded = false;

            GameRoot.Instance.StartCoroutine(SetFBID_Coroutine(inFBID));
        }
    }

    IEnumerator SetFBID_Coroutine(string inFBID)
    {
        loading = true;
        UnitySocial.FB_LoadProfilePic(inFBID, 256);

        // Waits with no timeout while the download is in flight.
        while (UnitySocial.FB_GetProfilePicture(inFBID) == null && UnitySocial.FB_IsProfilePicRequested(inFBID))
        {
            yield return null;
        }

        // A newer id took over while this one loaded; its own coroutine shows it.
        if (inFBID != fbid) yield break;

        // A failed download removes the cache entry: loading ends, so the next SetFBID requests it again.
        if (UnitySocial.FB_GetProfilePicture(inFBID) == null)
        {
            loading = false;
            yield break;
        }

        loaded = true;

        // Create a new material instance
        texture.material = new Material(texture.material);

        // Set texture
        texture.mainTexture = UnitySocial.FB_GetProfilePicture(inFBID);

        // Use clamping, otherwise it will get seams if the player is in an extremely zoomed in state
        texture.mainTexture.wrapMode = TextureWrapMode.Clamp;

        loading = false;
    }
}
