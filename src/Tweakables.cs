using System;
using UnityEngine;

/// <summary>
/// Extend this class to create a new Tweakable object.
/// </summary>
public abstract class Tweakables : ScriptableObject
{
    private static Tweakables mInstance;

    /// <summary>
    /// Do not CREATE an asset of type Tweakables!!
    /// </summary>
    protected Tweakables() { }

    /// <summary>
    /// The asset is found by this name under a Resources folder; filePath is its editor-side
    /// location.
    /// </summary>
    public static string fileName { get { return "Tweakables"; } }

    public static string directory { get { return "/Prefabs/Resources/"; } }

    public static string filePath { get { return directory + fileName + ".prefab"; } }

    /// <summary>
    /// Get the instance.
    /// </summary>
    protected static Tweakables Instance
    {
        get
        {
            // Outside play mode this returns whatever the last OnEnable set, which may be null.
            if (Application.isPlaying && mInstance == null)
            {
                // In case the asset was never loaded
                UnityEngine.Object asset = Resources.Load(fileName);
                if (asset != null)
                {
                    // The loaded asset is not stored; mInstance is set only by the asset's own
                    // OnEnable.
                    asset = asset as Tweakables;
                }
            }

            return mInstance;
        }
    }

    void OnEnable()
    {
        // Every enabled instance overwrites the static one, so the last one enabled wins.
        mInstance = this;
    }
}
