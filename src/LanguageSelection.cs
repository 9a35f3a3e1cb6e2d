/*
 * Fills a popup list with the names of the localization language assets and selects the current
 * language. Picking an entry calls OnLanguageSelection through the list's event receiver, which
 * switches the active language.
 */
using UnityEngine;
using NGUI = NGUITools;

/// <summary>
/// Localization language selection.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	void Start ()
	{
		mList = GetComponent<UIPopupList>();
		UpdateList();
		mList.eventReceiver = gameObject;
		mList.functionName = "OnLanguageSelection";
	}

	void UpdateList()
	{
		if (Localization.instance != null && Localization.instance.languages != null)
		{
			// The list is cleared before refilling, so calling this again does not duplicate
			// entries. Null assets are skipped.
			mList.items.Clear();

			for (int i = 0, imax = Localization.instance.languages.Length; i < imax; ++i)
			{
				TextAsset asset = Localization.instance.languages[i];
				if (asset != null) mList.items.Add(asset.name);
			}

			mList.selection = Localization.instance.currentLanguage;
		}
	}

	void OnLanguageSelection(string language)
	{
		if (Localization.instance != null) Localization.instance.currentLanguage = language;
	}
}
