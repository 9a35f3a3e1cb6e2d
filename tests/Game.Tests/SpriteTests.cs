/*
 * Checks that a sprite whose random flip is turned off keeps its unflipped scale when its object
 * wakes, under a seed whose first draw would flip it.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SpriteTests
    {
        [Fact]
        public void ASpriteSetNotToFlipRandomlyWakesAsDrawn()
        {
            PlayerLoop.Reset();
            var go = new GameObject("Sprite");
            // The object stays inactive while its components are added and set, so they wake only
            // at SetActive(true).
            go.SetActive(false);
            var sprite = go.AddComponent<exSprite>();
            go.AddComponent<exFlipSprite>().flipRandomly = false;
            Random.seed = 0; // whose first value, 0.73, flips a sprite that flips randomly

            go.SetActive(true);
            Assert.Equal(1f, sprite.scale.x);
        }
    }
}
