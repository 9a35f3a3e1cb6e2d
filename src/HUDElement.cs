/// <summary>
/// Groups of HUD buttons that can be left out when the HUD is hidden or shown.
/// </summary>
public enum HUDElement
{
	Score,
	Multiplier,
	Item,
	Reset,
	ColorAndIntensity
}
