// Stand-in for UnityEngine's Camera (the engine is not rebuilt): only the members the game calls.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// Unity's default vertical field of view.
		const float FieldOfView = 60f;

		// Perspective projection from the camera's transform onto a Screen.width x Screen.height screen;
		// z is the distance in front of the camera (negative behind it).
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float f = Screen.height * 0.5f / (float)System.Math.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(Screen.width * 0.5f + p.x * f / p.z, Screen.height * 0.5f + p.y * f / p.z, p.z);
		}
	}
}
