/// <summary>
/// Declares three callback delegate signatures and a three-value enum, with no behavior of their
/// own.
/// </summary>
public delegate void AnonDelayedHandler();
public delegate bool DelayedHandler(object param);
public delegate void arrowHandler(int arrowId, int prevArrowId, int mapSectionId);
public enum LIGHTSHOWMASK
{
	OFF,
	PAINTOVER,
	MASKED
}
