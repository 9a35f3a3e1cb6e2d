/// <summary>
/// The items a wolf can drop. The real items run from 0 without gaps, which HUDController walks by
/// integer value and Achievements keeps as bits. None sits below them, outside both.
/// </summary>
public enum ItemType
{
	None = -1,
	MagicWand = 0,
	Shield,
	Pocketwatch,
	Entangling,
	GustOfWind,
	RainbowBeam,
	Lightning
}
