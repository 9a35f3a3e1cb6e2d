/*
 * Holds an encounter as a list of waves. Each wave keeps both a fixed enemy list and a randomized
 * spawn description, and its type decides which one GetData and GetColorList read. Encounter
 * merges the waves' color-pair indices into one distinct list and adds up their enemy counts.
 * Colors are stored as integer indices into a color map and are turned into colors only when
 * looked up or picked.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Encounter : ScriptableObject 
{
	public List<Wave> waves = new List<Wave>();
	
	private static ColorMap _colorMap = null;
	
	private static ColorMap colorMap
	{
		get
		{
			return _colorMap;
		}
	}
	
	/// <summary>
	/// Returns colors used by the fixed/randomized wave data
	/// </summary>
	/// <returns>The color list.</returns>
	public List<int> GetColorList()
	{
		// Keeps each index once, in first-seen order: waves giving [2, 0] and [0, 3] yield [2, 0,
		// 3]. The capacity is only an initial size.
		var contain = new List<int>(waves.Count);
		
		foreach(var wave in waves)
		{
			var waveColors = wave.GetColorList();
			
			foreach(var color in waveColors)
			{
				if(contain.Contains(color) == false)
				{
					contain.Add(color);
				}
			}
		}
		
		return contain;
	}
	
	/// <summary>
	/// Returns the maximum enemies this encounter produce
	/// </summary>
	/// <returns>The maximum enemies.</returns>
	public int GetEnemyCount()
	{
		int accum = 0;
		
		foreach(var wave in waves)
		{
			// Counts only the active data of each wave: a fixed wave's enemy list length, or a
			// randomized wave's spawnCount.
			accum += wave.GetData().GetEnemyCount();
		}
		
		return accum;
	}
	
	#region Inspector
	
	static string[] GetAvailableFixedEnemies()
	{
		var colors = from colorPair in colorMap.colorPairs select colorPair.name;
		return colors.ToArray();
	}
	
	[Serializable]
	public class Wave
	{
		public WaveType type = WaveType.Fixed;
		public float baseSpeed;
		public float delay;
		
		/// <summary>
		/// Not serialized, so it is true again after each load.
		/// </summary>
		[NonSerialized]
		internal bool foldout = true;
		
		/// <summary>
		/// Both data objects always exist and are serialized, so switching type keeps the other
		/// kind's settings.
		/// </summary>
		public FixedWaveData fixedData = new FixedWaveData();
		public RandomizedWaveData randomizedData = new RandomizedWaveData();
		
		/// <summary>
		/// Appends an enemy with color index 0 and zero time and speed, whatever the wave type.
		/// </summary>
		internal void AddEnemy()
		{
			var serializedEnemy = new FixedEnemy();
			fixedData.enemies.Add(serializedEnemy);
		}
		
		public List<int> GetColorList()
		{
			if(type == WaveType.Fixed)
			{
				return fixedData.GetColorList();
			}
			else
			{
				return randomizedData.GetColorList();
			}
		}
		
		public WaveData GetData()
		{
			if(type == WaveType.Fixed)
			{
				return fixedData;
			}
			else
			{
				return randomizedData;
			}
		}
	}

	public enum WaveType
	{
		Fixed,
		Randomized
	}

	public abstract class WaveData
	{
		public abstract int GetEnemyCount();
	}
	
	[Serializable]
	public class FixedWaveData : WaveData
	{
		public List<FixedEnemy> enemies = new List<FixedEnemy>();
		
		public void FixupColorPairReferences()
		{
		}
		
		public override int GetEnemyCount()
		{
			return enemies.Count;
		}
		
		/// <summary>
		/// Reads only each enemy's colorPairIndex; extraColorPairs is not included.
		/// </summary>
		public List<int> GetColorList()
		{
			var contain = new List<int>(4);
			
			foreach(var enemy in enemies)
			{
				if(contain.Contains(enemy.colorPairIndex) == false)
				{
					contain.Add(enemy.colorPairIndex);
				}
			}
			
			return contain;
		}
	}
	
	[Serializable]
	public class FixedEnemy 
	{
		public int colorPairIndex = 0;
		public List<int> extraColorPairs;
		
		public float relativeTime = 0f;
		public float relativeSpeed = 0f;
		
		public bool jumpIn = false;
		public bool megaWolf = false;
		public bool randomColor = false;
		
		[NonSerialized]
		public bool foldout = true;
		
		public ColorMap.ColorPair colorPair
		{
			get
			{
				return ColorMap.Instance.GetColorPairAtIndex(colorPairIndex);
			}
		}
	}
	
	[Serializable]
	public class RandomizedWaveData : WaveData 
	{
		[Serializable]
		public class EnabledColor
		{
			public bool enabled;
			public int idx;
		}
		
		public List<EnabledColor> colorTable = new List<EnabledColor>();
		
		public float spawnFrequency;
		public int spawnCount;
		
		public float speedOffsetMin = 0f;
		public float speedOffsetMax = 0f;
		
		public int superWolfMin = 0;
		public int superWolfMax = 0;
		
		public int superWolfColorsMin = 1;
		public int superWolfColorsMax = 1;
		
		public int jumpingWolvesMin = 0;
		public int jumpingWolvesMax = 0;
		
		// increases the amount of super colors as the game goes on
		public bool increaseSuperColorCountOnLoop = false;
		
		public bool isAllSuperWolves = false;

		public override int GetEnemyCount()
		{
			return spawnCount;
		}
		
		/// <summary>
		/// Indices come out in table order; unlike the fixed version, duplicate entries are not
		/// removed.
		/// </summary>
		public List<int> GetColorList()
		{
			var colors = new List<int>(colorTable.Count);
			
			foreach(var enabledColor in colorTable)
			{
				if(enabledColor.enabled)
				{
					colors.Add(enabledColor.idx);
				}
			}
			
			return colors;
		}
		
		public Color PickTrueColor()
		{
			// Picks uniformly among enabled entries, since the int Range upper bound is exclusive,
			// and needs at least one enabled entry.
			EnabledColor[] selected = colorTable.Where(color => { return color.enabled == true; } ).ToArray();
			int rndIdx = UnityEngine.Random.Range(0, selected.Length);		
			return GameRoot.ColorMapping.colorPairs[selected[rndIdx].idx].input;
		}
	}
	
	#endregion
}
