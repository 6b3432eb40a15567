/// <summary>
/// A typed weak reference with IsAlive. A destroyed UnityEngine.Object reads as null and not alive,
/// as Unity's == treats it.
/// </summary>
public class WeakReference<T> where T : class
{
	private System.WeakReference _ref;

	public WeakReference(T target)
	{
		_ref = new System.WeakReference(target);
	}

	public bool IsAlive { get { return Target != null; } }

	public T Target
	{
		get
		{
			object target = _ref.Target;
			if (target is UnityEngine.Object && (UnityEngine.Object)target == null)
			{
				return null;
			}
			return target as T;
		}
	}
}
