// Stand-in for NGUI's Localization (the language list LanguageSelection reads) and the text asset a language is held in.
using UnityEngine;

// The scene's Localization component, if there is one.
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

    public string currentLanguage { get { return mLanguage; } set { mLanguage = value; } }

    void Awake() { if (mInst == null) mInst = this; }
    void OnDestroy() { if (mInst == this) mInst = null; }
}
