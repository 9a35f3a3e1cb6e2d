// Stand-in for NGUI's Localization: the languages LanguageSelection lists, the current one read from its text asset and kept across runs.
using System.Collections.Generic;
using UnityEngine;

// The scene's Localization component, if there is one. A language is a text asset of "key = value"
// lines, named by the language; the chosen one is kept in PlayerPrefs ("Language").
public class Localization : MonoBehaviour
{
    static Localization mInst;

    public TextAsset[] languages;

    [SerializeField] string mLanguage;
    readonly Dictionary<string, string> mDictionary = new Dictionary<string, string>();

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
        mDictionary.Clear();
        foreach (string line in asset.text.Split('\n'))
        {
            int eq = line.IndexOf('=');
            if (eq > 0) mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
        }
        mLanguage = asset.name;
        PlayerPrefs.SetString("Language", mLanguage);
        PlayerPrefs.Save();
    }
}
