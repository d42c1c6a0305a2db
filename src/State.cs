/// <summary>
/// Base class for the states of an FSM. The FSM sets owner and fsm before each OnEnter, so a
/// state created on the fly can use them at once. The default handlers do nothing, and
/// OnMessage returns false so the message goes on to the global state.
/// </summary>
public class State<TOwner, TMessage> {
	public TOwner owner;
	public FSM<TOwner, TMessage> fsm;
	
	public virtual void OnEnter() {
	}
	
	public virtual void Update() {
	}
	
	public virtual void OnExit() {
	}
	
	/// <summary>
	/// Returns true when the message was handled, which keeps it from the global state.
	/// </summary>
	public virtual bool OnMessage(TMessage message) {
		return false;
	}
}
