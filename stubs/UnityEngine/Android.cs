// Stand-in for UnityEngine's AndroidJavaClass (the engine is not rebuilt): there is no Android here, so a call
// is only logged.
namespace UnityEngine
{
	public class AndroidJavaClass
	{
		readonly string _className;
		public AndroidJavaClass(string className) { _className = className; }

		public void CallStatic(string methodName, params object[] args)
		{
			Debug.Log("AndroidJavaClass " + _className + "." + methodName + "(" + string.Join(", ", args) + ")");
		}
	}
}
