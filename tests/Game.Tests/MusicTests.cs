/*
 * Checks how the music manager stops categories, with the frame loop run by hand. Stopping a
 * category that isn't playing leaves the menu track at the default volume, and a stopped category
 * can be played again at that volume.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MusicTests
    {
        /// <summary>
        /// Counts frames at 60 per second, so Run(2) steps 120 frames between each call and its
        /// check.
        /// </summary>
        static void Run(float seconds) { for (int frame = 0; frame < seconds * 60; frame++) PlayerLoop.RunFrame(); }

        [Fact]
        public void StoppingAnotherCategoryLeavesTheMusicAndAStoppedCategoryPlaysAgain()
        {
            PlayerLoop.Reset();
            var music = new GameObject("Music").AddComponent<MusicManager>();
            music.menuClip = new AudioClip();
            music.gameplayClips = new[] { new AudioClip() };
            music.PlayCategory(MusicManager.eCategory.MainMenu);
            Run(2);
            var menu = music.GetComponent<AudioSource>();

            music.StopCategory(MusicManager.eCategory.GamePlay);
            Run(2);
            Assert.Equal(GameRoot.DefaultMusicVolume, menu.volume);

            music.StopCategory(MusicManager.eCategory.MainMenu);
            Run(2);
            Assert.False(menu.isPlaying);
            music.PlayCategory(MusicManager.eCategory.MainMenu);
            Run(2);
            Assert.True(menu.isPlaying);
            Assert.Equal(GameRoot.DefaultMusicVolume, menu.volume);
        }
    }
}
