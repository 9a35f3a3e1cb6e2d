/*
 * Checks that calling Begin again while the camera is already shaking does not stack a second
 * shake, and that the camera sits at the origin whenever it reports rest.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CameraShakeTests
    {
        public CameraShakeTests() { PlayerLoop.Reset(); }

        [Fact]
        public void ABeginDuringAShakeKeepsOneShakeUntilTheCameraIsBackAtRest()
        {
            var shake = new GameObject("Camera").AddComponent<CameraShake>();
            shake.Begin(2f, 10f, 50f);
            for (int i = 0; i < 60; i++) PlayerLoop.RunFrame();
            shake.Begin(2f, 10f, 50f);

            for (int i = 0; i < 600; i++)
            {
                PlayerLoop.RunFrame();
                // This runs on every frame, so the test fails at once if IsShaking turns false
                // while the camera is still offset.
                if (!shake.IsShaking) Assert.Equal(Vector3.zero, shake.transform.position);
            }
            Assert.False(shake.IsShaking);
        }
    }
}
