/*
 * Tracks achievement conditions and reports each one that holds to UnitySocial at full progress.
 * Item types used and backgrounds visited are kept as bitfields in PlayerPrefs, so they last
 * across sessions. The shield and any-item flags cover only the current playthrough and are
 * cleared by ResetPerPlaythroughStats. Each setter saves its bit and then calls Evaluate, which
 * rechecks every condition and reports again any that still hold.
 */
using System;
using UnityEngine;

public static class Achievements
{
	#region Private Constants

	private const string cppUsedItems = "UsedItems";
	private const string cppVisitedBackgrounds = "VisitedBackgrounds";

	/// <summary>
	/// Scores are compared with a strict greater-than, so a score of exactly 3000000 does not
	/// unlock the no-items achievement.
	/// </summary>
	private const int cNoItemsScoreToAchieve = 3000000;
	private const int cNoShieldScoreToAchieve = 5000000;
	private const int cChallengeScoreToAchieve = 6000000;
	private const int cInsanityScoreToAchieve = 10000000;

	#endregion

	#region Public Constants

	public const string cgcChallengeScore = "ChallengeScoreHigh";
	public const string cgcInsanityScore = "InsanityScoreHigh";
	public const string cgcUsedAllItems = "UsedAllItems";
	public const string cgcCompletedTutorial = "CompletedTutorial";
	public const string cgcLoadedPractice = "LoadedPractice";
	public const string cgcDefeatedMegaWolf = "DefeatedMegaWolf";
	public const string cgcCloseCall = "CloseCall";
	public const string cgcAllAnimals = "AllAnimalsRevealed";
	public const string cgcNoShield = "NoShield";
	public const string cgcNoItems = "NoItem";
	public const string cgcAllColors = "AllColorsRevealed";
	public const string cgcDiscoverNonColor = "DiscoverNonColor";
	public const string cgcMaxMultiplier = "MaxMultiplier";
	public const string cgcFourKill = "FourKill";
	public const string cgcFiveKill = "FiveKill";
	public const string cgcAllBackgrounds = "AllBackgroundsRevealed";

	#endregion

	#region Properties

	/// <summary>
	/// Once set, these flags stay true until ResetPerPlaythroughStats runs.
	/// </summary>
	private static bool mUsedAnyItem;
	private static bool mUsedShield = false;

	#endregion

	#region Public Methods

	public static void SetItemTypeUsed(ItemType itemType)
	{
		int bit = (int)itemType;

		if (bit < 0) return;

		int savedBitfield = PlayerPrefs.GetInt(cppUsedItems, 0);

		// Masking with 0x1F keeps the shift within 0..31 for a 32-bit int. For example, enum value
		// 3 ORs in 8, and a value of 33 would land on the same bit as 1.
		savedBitfield = savedBitfield | (1 << (bit & 0x1F));

		PlayerPrefs.SetInt(cppUsedItems, savedBitfield);

		mUsedShield |= itemType == ItemType.Shield;
		// Using None does not count as using an item.
		mUsedAnyItem |= itemType != ItemType.None;

		Evaluate();
	}

	public static void SetBackgroundVisited(BackgroundManager.eBackground backgroundType)
	{
		int bit = (int)backgroundType;

		if (bit < 0) return;

		int savedBitfield = PlayerPrefs.GetInt(cppVisitedBackgrounds, 0);

		savedBitfield = savedBitfield | (1 << (bit & 0x1F));

		PlayerPrefs.SetInt(cppVisitedBackgrounds, savedBitfield);

		Evaluate();
	}

	public static void Evaluate()
	{
		if (HasUsedAllItems())
		{
			UnitySocial.AddAchievementProgress(cgcUsedAllItems, 100f);
		}

		if (HasVisitedAllBackgrounds())
		{
			UnitySocial.AddAchievementProgress(cgcAllBackgrounds, 100f);
		}

		if (GameRoot.PlayerMain != null)
		{
			// The challenge and insanity checks are chosen by game type, so only one can apply.
			// Each needs the main player's score above that mode's threshold.
			if (GameRoot.GetGameType() == eGameStateType.Challenge && GameRoot.PlayerMain.Score > cChallengeScoreToAchieve)
			{
				UnitySocial.AddAchievementProgress(cgcChallengeScore, 100f);
			}
			else if (GameRoot.GetGameType() == eGameStateType.Insanity && GameRoot.PlayerMain.Score > cInsanityScoreToAchieve)
			{
				UnitySocial.AddAchievementProgress(cgcInsanityScore, 100f);
			}
		}

		// Both of these need their per-playthrough flag still false, so a single shield or item
		// use rules them out until the next reset.
		if (GameRoot.PlayerMain != null && !mUsedShield && GameRoot.PlayerMain.Score > cNoShieldScoreToAchieve)
		{
			UnitySocial.AddAchievementProgress(cgcNoShield, 100f);
		}

		if (GameRoot.PlayerMain != null && !mUsedAnyItem && GameRoot.PlayerMain.Score > cNoItemsScoreToAchieve)
		{
			UnitySocial.AddAchievementProgress(cgcNoItems, 100f);
		}

		if (GameRoot.HasLearnedAllColors())
		{
			UnitySocial.AddAchievementProgress(cgcAllColors, 100f);
		}
	}

	public static void MarkComplete(string id)
	{
		if (string.IsNullOrEmpty(id)) return;

		UnitySocial.AddAchievementProgress(id, 100f);
	}

	public static void ResetPerPlaythroughStats()
	{
		mUsedShield = mUsedAnyItem = false;
	}

	public static void EvaluateBeamKills(int numberKilled)
	{
		// A count of 3 marks cgcFourKill and a count of 4 marks cgcFiveKill. Any other count does
		// nothing.
		if (numberKilled == 3)
		{
			Achievements.MarkComplete(Achievements.cgcFourKill);
		}
		else if (numberKilled == 4)
		{
			Achievements.MarkComplete(Achievements.cgcFiveKill);
		}
	}

	#endregion

	private static bool HasUsedAllItems()
	{
		int savedBitfield = PlayerPrefs.GetInt(cppUsedItems, 0);

		var itemTypes = Enum.GetValues(typeof(ItemType)) as ItemType[];

		foreach (var type in itemTypes)
		{
			int bit = (int)type;

			if (bit < 0) continue;

			// Bit 0 and None are skipped, so they never have to be set for all items to count as
			// used.
			if (bit == 0 || type == ItemType.None) continue;

			if ((savedBitfield & (1 << bit)) <= 0)
			{
				return false;
			}
		}

		return true;
	}

	private static bool HasVisitedAllBackgrounds()
	{
		int savedBitfield = PlayerPrefs.GetInt(cppVisitedBackgrounds, 0);

		var backgroundTypes = Enum.GetValues(typeof(BackgroundManager.eBackground)) as BackgroundManager.eBackground[];

		foreach (var type in backgroundTypes)
		{
			int bit = (int)type;

			// Unlike items, bit 0 is checked here, so Forest must also be visited.
			if (bit < 0) continue;

			if ((savedBitfield & (1 << bit)) <= 0)
			{
				return false;
			}
		}

		return true;
	}
}
