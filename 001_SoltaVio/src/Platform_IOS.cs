/*
 * Binds the statically linked iOS native function that supplies the device identifier.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class Platform_IOS : MonoBehaviour 
{
	[DllImport("__Internal")]
	public static extern string GetDeviceUniqueIdentifier();
}
