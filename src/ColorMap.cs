/*
 * Holds the list of color pairs that maps a gameplay input color to the color actually drawn.
 * Lookups go by index, name, input color or render color, and each one scans the list in order and
 * returns the first match. FixupAlphas normalizes the stored inputs so they sit on a 0/0.5/1
 * channel grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorMap : ScriptableObject {

    #region Member Variables

    public List<ColorPair> colorPairs = new List<ColorPair>(4);
    public static readonly string[] componentNames = new string[] { "RED", "GREEN", "BLUE" };
    public static readonly string[] componentHexes = new string[] { "FF0000", "00FF00", "0000FF" };
    public static readonly string fullString = "[FFFFFF]BRIGHT[-]";
    public static readonly string halfString = "[AAAAAA]DARK[-]";

    #endregion //Member Variables

    #region Singleton

    public static ColorMap Instance = null;

    /// <summary>
    /// Instance points at whichever ColorMap was constructed last.
    /// </summary>
    public ColorMap() {
        ColorMap.Instance = this;
    }

    #endregion //Singleton

    #region Member Functions

    public ColorPair GetColorPairAtIndex(int index) {
        // Out-of-range indices fall back to the first pair, so the list must hold at least one.
        if(index < 0 || index >= colorPairs.Count) {
            return colorPairs[0];
        }

        return colorPairs[index];
    }

    public Color GetRenderColor(Color input) {
        foreach(ColorPair colorPair in colorPairs) {
            // Compares RGB exactly and ignores alpha; a color with no pair is returned unchanged.
            if(colorPair.input.r == input.r
                && colorPair.input.g == input.g
                && colorPair.input.b == input.b) {
                return colorPair.RenderColor;
            }
        }

        return input;
    }

    public void FixupAlphas() {
        foreach(ColorPair colorPair in colorPairs) {
            // Forces both alphas opaque, then snaps each input channel to 0, 0.5 or 1.
            colorPair.input.a = 1.0f;
            colorPair.render.a = 1.0f;

            colorPair.input = RoundRGBToHalf(colorPair.input);
        }
    }

    public ColorPair FindColorPairByName(string name) {
        foreach(ColorPair colorPair in colorPairs) {
            if(colorPair.name == name)
                return colorPair;
        }

        // Returns null when no pair has the name; names are compared exactly.
        return null;
    }

    public ColorPair FindColorPairByInputColor(Color color) {
        foreach(ColorPair colorPair in colorPairs) {
            if(Utilities.ColorEqualityRGB(colorPair.input, color))
                return colorPair;
        }

        return null;
    }

    public ColorPair FindColorPairByRenderColor(Color color) {
        foreach(ColorPair colorPair in colorPairs) {
            if(Utilities.ColorEqualityRGB(colorPair.RenderColor, color))
                return colorPair;
        }

        return null;
    }

    #endregion //Member Functions

    #region Private Member Functions

    private Color RoundRGBToHalf(Color c) {
        c.r = RoundToHalf(c.r);
        c.g = RoundToHalf(c.g);
        c.b = RoundToHalf(c.b);

        return c;
    }

    private float RoundToHalf(float a) {
        // Below 0.25 gives 0, 0.25 through 0.75 gives 0.5, and above that gives 1; for example 0.3
        // becomes 0.5 and 0.8 becomes 1.
        if(a < 0.25f) {
            return 0f;
        } else if((a >= 0.25f) && (a <= 0.75f)) {
            return 0.5f;
        } else {
            return 1f;
        }
    }

    #endregion //Private Member Functions

    [System.Serializable]
    public class ColorPair {
        #region ColorPair

        public Color input;
        public string name = "<UnknownColor>";
        public bool separateRender = false;
        public Color render;

        #endregion //ColorPair

        public Color RenderColor {
            get {
                // The render color is the input itself unless separateRender is set.
                return (separateRender == true) ? render : input;
            }
        }
    }
}
