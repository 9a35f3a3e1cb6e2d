/*
 * Checks the ColorMap resource through its three lookups (by name, by input colour and by render
 * colour) and checks that it holds the tutorial colours.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ColorMapTests
    {
        /// <summary>
        /// Resources.Load runs again on each access, so every assertion reads the shipped asset.
        /// </summary>
        static ColorMap Map { get { return (ColorMap)Resources.Load("ColorMap"); } }

        [Fact]
        public void HoldsEveryTutorialColourOnce()
        {
            foreach (string name in GameRoot.colorDiscoveryTutorial)
                Assert.Equal(name, Map.FindColorPairByName(name).name);
            Assert.Equal(GameRoot.colorDiscoveryTutorial.Count, Map.colorPairs.Count);
            Assert.Null(Map.FindColorPairByName("Chartreuse"));
        }

        [Fact]
        public void FindsByInputColourIgnoringAlpha()
        {
            // An alpha of 0.2 still finds Dark Red, so the input lookup compares only red, green
            // and blue. A quarter red matches no pair.
            Assert.Equal("Dark Red", Map.FindColorPairByInputColor(new Color(0.5f, 0f, 0f, 0.2f)).name);
            Assert.Null(Map.FindColorPairByInputColor(new Color(0.25f, 0f, 0f)));
        }

        [Fact]
        public void RenderColourDiffersOnlyWhereSet()
        {
            ColorMap.ColorPair orange = Map.FindColorPairByName("Orange");
            Assert.NotEqual(orange.input, orange.RenderColor);
            Assert.Same(orange, Map.FindColorPairByRenderColor(orange.RenderColor));
            Assert.Equal(orange.RenderColor, Map.GetRenderColor(orange.input));

            // Red has no separate render colour, so GetRenderColor returns its input unchanged,
            // and the render lookup finds Red by that same colour.
            Color red = Map.FindColorPairByName("Red").input;
            Assert.Equal(red, Map.GetRenderColor(red));
            Assert.Equal("Red", Map.FindColorPairByRenderColor(red).name);
        }
    }
}
