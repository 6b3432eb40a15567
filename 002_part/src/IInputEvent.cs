/// <summary>
/// Receives CInputMgr's button events.
/// </summary>
public interface IInputEvent
{
	void OnButtonEvent(eInputButton button, eInputState state);
}
