// Stand-in for NGUI's Localization: the languages LanguageSelection lists (text assets named by the language), the current one kept across runs.
using UnityEngine;

// The scene's Localization component, if there is one. A language is a text asset of "key = value"
// lines, named by the language; the chosen one is kept in PlayerPrefs ("Language").
public class Localization : MonoBehaviour
{
    static Localization mInst;

    public TextAsset[] languages;

    [SerializeField] string mLanguage;

    public static Localization instance
    {
        get
        {
            if (mInst == null) mInst = (Localization)Object.FindObjectOfType(typeof(Localization));
            return mInst;
        }
    }

    // Setting a name that is not among the languages leaves the current one.
    public string currentLanguage
    {
        get { return mLanguage; }
        set
        {
            foreach (TextAsset asset in languages)
                if (asset != null && asset.name == value) { Load(asset); return; }
        }
    }

    // The saved language, or the first one.
    void Awake()
    {
        if (mInst == null) mInst = this;
        if (languages.Length > 0) currentLanguage = PlayerPrefs.GetString("Language", languages[0].name);
    }

    void OnDestroy() { if (mInst == this) mInst = null; }

    void Load(TextAsset asset)
    {
        mLanguage = asset.name;
        PlayerPrefs.SetString("Language", mLanguage);
        PlayerPrefs.Save();
    }
}
