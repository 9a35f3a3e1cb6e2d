/*
 * Checks how an encounter merges colours and counts enemies, first on an encounter built in code
 * and then on each shipped encounter resource against the ColorMap.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EncounterTests
    {
        [Fact]
        public void ColourListJoinsFixedAndEnabledRandomColoursOnce()
        {
            var encounter = ScriptableObject.CreateInstance<Encounter>();
            var fixedWave = new Encounter.Wave { type = Encounter.WaveType.Fixed };
            // The fixed wave lists colour 2 twice, so the merged list must show each index only
            // once, in first-seen order.
            foreach (int c in new[] { 2, 0, 2 }) fixedWave.fixedData.enemies.Add(new Encounter.FixedEnemy { colorPairIndex = c });
            var randomWave = new Encounter.Wave { type = Encounter.WaveType.Randomized };
            randomWave.randomizedData.spawnCount = 5;
            randomWave.randomizedData.colorTable.Add(new Encounter.RandomizedWaveData.EnabledColor { enabled = true, idx = 0 });
            randomWave.randomizedData.colorTable.Add(new Encounter.RandomizedWaveData.EnabledColor { enabled = false, idx = 7 });
            randomWave.randomizedData.colorTable.Add(new Encounter.RandomizedWaveData.EnabledColor { enabled = true, idx = 5 });
            encounter.waves.Add(fixedWave);
            encounter.waves.Add(randomWave);

            // The expected list is 2 and 0 from the fixed wave, then 5 from the random wave. Its
            // enabled 0 is already listed, and the disabled 7 is skipped.
            Assert.Equal(new List<int> { 2, 0, 5 }, encounter.GetColorList());
            // The total is eight: three fixed entries plus the random wave's spawnCount of 5.
            Assert.Equal(8, encounter.GetEnemyCount());
        }

        [Fact]
        public void ShippedEncountersUseKnownColoursAndEnabledRandomColours()
        {
            var map = (ColorMap)Resources.Load("ColorMap");
            foreach (string name in new[] { "ChallengeRamp1", "ChallengeRamp2", "ChallengeRamp3", "ChallengeLoop1", "ChallengeLoop2",
                "InsanityRamp1", "InsanityRamp2", "InsanityLoop1", "EasyRamp1", "EasyRamp2", "EasyLoop1" })
            {
                var encounter = (Encounter)Resources.Load("Encounters/" + name);
                Assert.NotEmpty(encounter.waves);
                // Every colour index an encounter uses must point inside the map's colorPairs
                // list.
                foreach (int idx in encounter.GetColorList()) Assert.InRange(idx, 0, map.colorPairs.Count - 1);
                foreach (var wave in encounter.waves)
                    if (wave.type == Encounter.WaveType.Randomized) Assert.NotEmpty(wave.randomizedData.GetColorList());
            }
        }
    }
}
