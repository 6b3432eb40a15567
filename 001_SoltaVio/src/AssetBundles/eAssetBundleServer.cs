namespace AssetBundles
{
	/// <summary>
	/// Simulation is zero, so it is the default value.
	/// </summary>
	public enum eAssetBundleServer
	{
		Simulation,		// 에디터한정.
		LocalServer,	// 고정된 IP 주소에서 서버 파일 읽음.
	}

}
