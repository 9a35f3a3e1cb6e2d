using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CreatureTests
    {
        /// <summary>
        /// Exposes the protected CurrentBehavior so the test can read it.
        /// </summary>
        public class ShownCreature : BasicCreature { public eBehavior Shown { get { return CurrentBehavior; } } }

        public CreatureTests() { PlayerLoop.Reset(); }

        [Fact]
        public void ABehaviorWithNoCoreClipGoesOnToTheNext()
        {
            var go = new GameObject("Creature");
            go.AddComponent<exSprite>();
            var creature = go.AddComponent<ShownCreature>();
            creature.behaviorAnimationSets = new[]
            {
                new Creature.BehaviorAnimationSet { behavior = Creature.eBehavior.Entrance },
                new Creature.BehaviorAnimationSet { behavior = Creature.eBehavior.Idle },
            };
            creature.Init();

            // Neither set has a clip, so within three frames the creature has left Entrance and is
            // in Idle.
            for (int i = 0; i < 3; i++) PlayerLoop.RunFrame();
            Assert.Equal(Creature.eBehavior.Idle, creature.Shown);
        }
    }
}
