/// <summary>
/// A small profanity check for player names shown on the leaderboards. A name is profane when it
/// contains any listed word, in any letter case. The list leaves out words that often hide inside
/// harmless names (Hancock, Dickens, grape).
/// </summary>
public static class Profanity
{
	#region Member Variables

	private static readonly string[] cWords = new string[]
	{
		"fuck",
		"shit",
		"cunt",
		"bitch",
		"asshole",
		"bastard",
		"whore",
		"slut",
		"twat",
		"wanker",
		"pussy",
		"penis",
		"vagina",
		"dildo",
		"porn",
		"nigger",
		"nigga",
		"faggot",
		"retard",
	};

	#endregion //Member Variables

	#region Static Member Functions

	public static bool IsStringProfane(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}

		string lower = text.ToLowerInvariant();
		foreach (string word in cWords)
		{
			if (lower.Contains(word))
			{
				return true;
			}
		}

		return false;
	}

	#endregion //Static Member Functions
}
