/*
 * Checks the static GameStateManager stack using test states that write each lifecycle call into a
 * shared list. It covers push and pop, pushing a list, replacing the top state, and the empty
 * stack. Because the list and the manager are static, parallel runs are turned off for the
 * assembly, and the constructor clears both before each test. Most tests compare the order of the
 * recorded calls.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class GameStateManagerTests
    {
        /// <summary>
        /// The constructor clears this list, and tests clear it again after setup, so only the
        /// calls under test remain.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>
        /// Each hook records the concrete type and the hook name, such as PlayState.FocusStart.
        /// </summary>
        public abstract class RecordingState : GameStateBase
        {
            public override void OnActiveStart() { Calls.Add(GetType().Name + ".ActiveStart"); }
            public override void OnFocusStart() { Calls.Add(GetType().Name + ".FocusStart"); }
            public override void OnFocusEnd() { Calls.Add(GetType().Name + ".FocusEnd"); }
            public override void OnActiveEnd() { Calls.Add(GetType().Name + ".ActiveEnd"); }
        }

        // No game state claims None, so the manager's map takes this one (it is declared ahead of the
        // states below, whose types the game's own states claim too).
        [GameStateType(eGameStateType.None)] public class SwapState : RecordingState { }
        [GameStateType(eGameStateType.Play)] public class PlayState : RecordingState { }
        [GameStateType(eGameStateType.NextRound)] public class RoundState : RecordingState { }
        [GameStateType(eGameStateType.GameOver)] public class OverState : RecordingState { }

        /// <summary>
        /// Each state gets a GameObject of its own, so destroying a popped state leaves the others
        /// in place.
        /// </summary>
        static T Make<T>() where T : GameStateBase { return new GameObject("States").AddComponent<T>(); }

        public GameStateManagerTests()
        {
            // PopAll empties any stack an earlier test left behind before the loop and the call
            // list are reset.
            GameStateManager.PopAll();
            PlayerLoop.Reset();
            Calls.Clear();
        }

        [Fact]
        public void PushThenPopMovesFocusAndEndsTheState()
        {
            var play = Make<PlayState>();
            var over = Make<OverState>();
            GameStateManager.PushGameState(play);
            GameStateManager.PushGameState(over);

            Assert.Same(over, GameStateManager.GetFocusedGameState());
            Assert.Equal(eGameStateType.GameOver, GameStateManager.GetFocusedGameStateType());
            Assert.True(GameStateManager.IsActive(eGameStateType.Play));
            Assert.Same(play, GameStateManager.GetActiveGameState<PlayState>());

            Calls.Clear();
            Assert.Same(over, GameStateManager.PopGameState());
            // The popped state loses focus, then stops being active, and only after that does the
            // state below regain focus.
            Assert.Equal(new[] { "OverState.FocusEnd", "OverState.ActiveEnd", "PlayState.FocusStart" }, Calls);
            Assert.False(GameStateManager.IsActive(eGameStateType.GameOver));
            Assert.Equal(eGameStateType.Play, GameStateManager.GetFocusedGameStateType());

            // A destroyed Unity object converts to false, so after one frame the popped state's
            // component is gone.
            PlayerLoop.RunFrame();
            Assert.False(over);
        }

        [Fact]
        public void ListPushFocusesOnlyTheFirstOfTheList()
        {
            var play = Make<PlayState>();
            GameStateManager.PushGameState(play);
            Calls.Clear();

            var round = Make<RoundState>();
            var over = Make<OverState>();
            GameStateManager.PushGameStateList(new List<GameStateBase> { round, over });

            // The list is activated from last to first, so OverState starts before RoundState, and
            // only RoundState, the first in the list, takes focus. PlayState loses focus first but
            // stays active.
            Assert.Equal(new[] { "PlayState.FocusEnd", "OverState.ActiveStart", "RoundState.ActiveStart", "RoundState.FocusStart" }, Calls);
            Assert.Same(round, GameStateManager.GetFocusedGameState());
            Assert.Same(over, GameStateManager.GetActiveGameState(eGameStateType.GameOver));
        }

        [Fact]
        public void ReplacingTheTopLeavesTheStateBelowOutOfFocus()
        {
            // Only this test adds a GameStateManager component, and it is the only one that asks
            // for a state by type instead of passing an instance.
            new GameObject("Manager").AddComponent<GameStateManager>();
            GameStateManager.PushGameState(Make<PlayState>());
            GameStateManager.PushGameState(Make<RoundState>());
            Calls.Clear();

            GameStateManager.PopAndPushGameState(eGameStateType.None);

            // The replaced RoundState ends completely before SwapState starts, and PlayState below
            // gets no FocusStart in between.
            Assert.Equal(new[] { "RoundState.FocusEnd", "RoundState.ActiveEnd", "SwapState.ActiveStart", "SwapState.FocusStart" }, Calls);
        }

        [Fact]
        public void EmptyStackHasNoFocusAndPopsNothing()
        {
            // With nothing pushed, the focused type falls back to None and PopGameState returns
            // null.
            Assert.Equal(eGameStateType.None, GameStateManager.GetFocusedGameStateType());
            Assert.Null(GameStateManager.PopGameState());
            Assert.False(GameStateManager.HasActiveGameStates());
        }
    }
}
