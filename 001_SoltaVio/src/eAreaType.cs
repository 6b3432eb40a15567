/// <summary>
/// Area kinds handed to the GPS plug-in as ints.
/// </summary>
public enum eAreaType
{
	T_AREA_SUDDEN,
}
