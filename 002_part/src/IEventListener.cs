/// <summary>
/// Receives CEventMgr's events.
/// </summary>
public interface IEventListener
{
	void OnEvent(int type, object[] values);
}
