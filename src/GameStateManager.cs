using System.Linq;
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attribute to store the GameStateType of the target GameStateBase classes.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class GameStateTypeAttribute : System.Attribute 
{
	private eGameStateType _gameStateType; 
	
	public GameStateTypeAttribute (eGameStateType inGameStateType)
	{
		_gameStateType = inGameStateType;  
	}   
	
	public eGameStateType gameStateType
	{    
		get { return _gameStateType; }
	} 
} 

//attribute to statically store the system type of a GameState. Cache this at bootstrap time (awake() on the GameStateManager)

/// <summary>
/// Manages the various game states. Pushes and Pops game states.
/// </summary>
/// <remarks>
/// There are the following types of game states:
/// 1. Splash: shows things like the publisher and company display
/// 2. Title: content for the title of the game including press any input to continue
/// 3. Main Menu: shows options for Play, Tutorial, settings, accolades, credits, exit etc.
/// 4. Play: the gameplay itself
/// 5. Next Round: ScoreController: shows the percentages of impact based on hit-colors and points for next round
/// 6. How To Play: Gives the player a few wolves to play with
/// 7. NextRound: Basically only pause the game for a second and show the round number
/// </remarks>
[AddComponentMenu("GameState/GameStateManager")]
public class GameStateManager : MonoBehaviour 
{
	public List<eGameStateType> initialGameStateStack = new List<eGameStateType>();
	
	private static Dictionary <eGameStateType, Type> enumToSystemTypeMap = new Dictionary<eGameStateType, Type> ();
	/// <summary>
	/// Top of the stack is the focused state; every state on the stack is active and gets
	/// OnActiveUpdate each frame.
	/// </summary>
	private static Stack<GameStateBase> gameStates = new Stack<GameStateBase>(4);
	private static GameStateManager instance = null;
	// Set while a state is replaced, so the state below is not refocused in between.
	private static bool replacingFocus = false;

	/// <summary>
	/// Pop current game state and push a new one
	/// </summary>
	/// <returns>The gamestate that was pushed.</returns>
	public static GameStateBase PopAndPushGameState(eGameStateType gameStateType)
	{
		replacingFocus = true;
		PopGameState ();
		GameStateBase pushed = PushGameState (gameStateType);
		// Nothing was pushed, so the state below takes the focus after all.
		if (pushed == null)
		{
			replacingFocus = false;
			if (HasActiveGameStates ())
			{
				GetFocusedGameState ().OnFocusStart ();
			}
		}
		return pushed;
	}

	/// <summary>
	/// Pushes a new gamestate type onto the game state stack
	/// </summary>
	/// <returns>The game state.</returns>
	/// <param name="gameStateType">Game state type.</param>
	public static GameStateBase PushGameState(eGameStateType gameStateType)
	{
		Type type;
		if (enumToSystemTypeMap.TryGetValue (gameStateType, out type))
		{
			// Pushing the focused type again is ignored and returns null, the same as an unknown
			// type.
			if(GetFocusedGameStateType () == gameStateType)
			{
				Log.Info(string.Format("Not pushing gamestate: {0} since it's already the focused state", gameStateType.ToString()));
			}
			else
			{
				// Each state is a new component on the manager's object; PopGameState destroys it.
				GameStateBase newState = instance.gameObject.AddComponent(type)as GameStateBase;
				PushGameState(newState);
				return newState;
			}
		}
		else
		{
			Log.Info (string.Format ("Failed to find state of type: {0}. Did you initialize GameStateTypeAttribute?", gameStateType.ToString ()));
		}
		return null;
	}
	
	public static Type GetTypeFromEnum(eGameStateType gameStateType)
	{
		Type type;
		if (enumToSystemTypeMap.TryGetValue (gameStateType, out type))
		{
			return type;
		}
		return null;
	}
	
	/// <summary>
	/// Pushes a new game state onto the game state stack
	/// </summary>
	/// <param name="gs">Gs.</param>
	public static void PushGameState(GameStateBase gs)
	{
		if (gs == null)
		{
			return;
		}
		
		// The old top loses focus but stays active, so its OnActiveUpdate keeps running under the
		// new state. A state below a replaced one never got the focus back, so it does not lose it.
		if (HasActiveGameStates () && !replacingFocus)
		{
			GetFocusedGameState ().OnFocusEnd ();
		}
		replacingFocus = false;
		
		gameStates.Push (gs);
		
		// Activation always comes before focus, so focus handlers can rely on active setup.
		gs.OnActiveStart ();
		gs.OnFocusStart ();
	}
	
	public static void PushGameStateList (List<GameStateBase> states)
	{
		if (HasActiveGameStates ())
		{
			GameStateBase currentFocusedState = gameStates.Peek ();
			currentFocusedState.OnFocusEnd ();
		}
		
		// Reverses the caller's list in place. The list is given top-first: after reversing, the
		// last entry is pushed first and the first ends on top, focused: for [A,B,C] C is pushed
		// first and A ends up on top. Only the final push gets OnFocusStart.
		states.Reverse ();
		
		for(int i = 0; i < states.Count; ++i)
		{
			gameStates.Push (states[i]);
			states[i].OnActiveStart ();
			
			if(i == states.Count - 1)
			{
				states[i].OnFocusStart ();
			}
		}
	}
	
	/// <summary>
	/// Pops the current game state off the game state stack
	/// </summary>
	/// <returns>The game state that was Popped.</returns>
	public static GameStateBase PopGameState()
	{
		if (gameStates.Count <= 0)
		{
			return null;
		}
		
		GameStateBase retVal = gameStates.Pop ();
		// Teardown runs in reverse of setup: focus end, then active end, then destroy. The state
		// below is refocused only afterwards, unless the popped state is being replaced.
		retVal.OnFocusEnd ();
		retVal.OnActiveEnd ();
		// Destroy is deferred to the end of the frame, so the returned state is still usable by
		// the caller this frame.
		Destroy (retVal);

		if (HasActiveGameStates () && !replacingFocus)
		{
			GetFocusedGameState ().OnFocusStart ();
		}
		
		return retVal;
	}
	
	/// <summary>
	/// Gets the active game state.
	/// </summary>
	/// <returns>The active game state.</returns>
	/// <param name="type">Type.</param>
	public static T GetActiveGameState<T>() where T : GameStateBase
	{
		if (gameStates.Count <= 0)
		{
			return null;
		}
		
		// Stack enumeration runs top to bottom, so the state nearest the top wins.
		foreach (GameStateBase gs in gameStates)
		{
			if(gs is T)
			{
				return gs as T;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Gets the active game state.
	/// </summary>
	/// <returns>The active game state.</returns>
	/// <param name="type">Type.</param>
	public static GameStateBase GetActiveGameState(eGameStateType type)
	{
		if (gameStates.Count <= 0)
		{
			return null;
		}
		
		foreach (GameStateBase gs in gameStates)
		{
			if(gs.GetGameStateType () == type)
			{
				return gs;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Gets the focused game state.
	/// </summary>
	/// <returns>The focused game state.</returns>
	public static GameStateBase GetFocusedGameState()
	{
		if(gameStates.Count <= 0)
		{
			return null;
		}
		
		return gameStates.Peek ();
	}

	/// <summary>
	/// Gets the type of the focused game state.
	/// </summary>
	/// <returns>The focused game state type.</returns>
	public static eGameStateType GetFocusedGameStateType()
	{
		GameStateBase focused = GetFocusedGameState ();
		if (focused == null)
		{
			return eGameStateType.None;
		}
		return focused.GetGameStateType ();
	}

	/// <summary>
	/// Determines whether any state of the specified type is active.
	/// </summary>
	/// <returns><c>true</c> if specified gamestate is active; otherwise, <c>false</c>.</returns>
	/// <param name="type">Gamestate type to search for active instances of.</param>
	public static bool IsActive(eGameStateType type)
	{
		foreach (GameStateBase gs in gameStates)
		{
			if(gs.GetGameStateType () == type)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Pops all of the game states off of the game state stack
	/// </summary>
	public static void PopAll()
	{
		while (gameStates.Count > 0)
		{
			PopGameState ();
		}
	}

	public static GameStateManager Instance 
	{ 
		get{ return instance; } 
	} 
	
	private void Update()
	{
		// Focus handlers that push or pop would change the stack while this loop is enumerating
		// it; the focused update runs after the loop for that reason.
		foreach(GameStateBase gs in gameStates)
		{
			gs.OnActiveUpdate ();
		}
		
		if(HasActiveGameStates ())
		{
			GetFocusedGameState ().OnFocusUpdate ();
		}
	}
	
	/// <summary>
	/// Determines whether any game state is active instance.
	/// </summary>
	/// <returns><c>true</c> if any game state is an active instance; otherwise, <c>false</c>.</returns>
	public static bool HasActiveGameStates()
	{
		return gameStates.Count > 0;
	}
	
	private void BuildEnumToSystemTypeMap()
	{
		Type desiredType = typeof(GameStateBase);
		
		IEnumerable <Type> possibleMatches = 
			from s in AppDomain.CurrentDomain.GetAssemblies().ToList()
				from p in s.GetTypes()
				where desiredType.IsAssignableFrom(p) && p != desiredType
				select p;
		
		foreach (Type type in possibleMatches)
		{
			object [] attributes = type.GetCustomAttributes (typeof(GameStateTypeAttribute), false);
			
			// Only types with exactly one attribute are mapped; a second type claiming an enum
			// value already used makes Add throw.
			if(attributes.Length == 1)
			{
				if(!enumToSystemTypeMap.ContainsValue (type))
				{
					enumToSystemTypeMap.Add ((attributes[0] as GameStateTypeAttribute).gameStateType, type);
				}
			}
		}
		
		// Minus one because one enum value, None, has no state class.
		if (enumToSystemTypeMap.Values.Count == Enum.GetValues(typeof(eGameStateType)).Length - 1)
		{
			Log.Info ("Found all the GameState classes");
		}
		else
		{
			Log.Info ("Didn't find all the GameState classes!!");
		}
	}
		
	private void Awake()
	{
		instance = this;
		BuildEnumToSystemTypeMap ();

		List<GameStateBase> initializedGameStates = new List<GameStateBase>(initialGameStateStack.Count);

		foreach(eGameStateType gs in initialGameStateStack)
		{
			Type type;
			if (enumToSystemTypeMap.TryGetValue (gs, out type))
			{
					GameStateBase newState = gameObject.AddComponent(type) as GameStateBase;
					initializedGameStates.Add (newState);
			}
			else
			{
				// Unknown types are skipped; the rest of the initial stack is still pushed.
				Log.Info ("Error initializing game state: " + enumToSystemTypeMap.ToString ());
			}
		}
		PushGameStateList (initializedGameStates);
	}
}
