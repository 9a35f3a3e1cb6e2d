/// <summary>
/// The easings a PennerTween can use.
/// </summary>
public enum EaseType
{
	EaseOutBounce,
	EaseInOutBackElastic
}
