/// <summary>
/// Holds a fixed barcode image URL constant and an enum naming effect sounds, with NONE as zero.
/// </summary>
public static class BarcodeURL
{
    public const string BARCODE_URL = "http://192.168.0.17/barcode.png";
} 

public enum eEffectSound
{
	NONE = 0,

	PAGETURN,
	IDLEUI,
	APPEAR,
	GAMESTART,

	SEARTCHING,
	ATTACK,
	STAGECLEAR,

	WAIT7F,
	WARNING,
	GETREWARD,
	PRAISE,
	GOLDENBOX,
	STAMP,
}
