/// <summary>
/// Finite state machine with a global state that runs alongside the current one, and a timer
/// whose events fire from Update.
/// </summary>
public class FSM<TOwner, TMessage> {
	private TOwner owner;
	private State<TOwner, TMessage> globalState;
	private State<TOwner, TMessage> currentState;
	private FSMTimer timer = new FSMTimer();
	
	/// <summary>
	/// Enters startState at once, so its OnEnter runs before the constructor returns.
	/// </summary>
	public FSM(TOwner owner, State<TOwner, TMessage> globalState, State<TOwner, TMessage> startState) {
		this.owner = owner;
		this.globalState = globalState;
		globalState.owner = owner;
		globalState.fsm = this;
		
		GotoState(startState);
	}
	
	/// <summary>
	/// Exits the current state and enters the given one, even when it is the same state. The new
	/// state is made current before its OnEnter runs, so a GotoState called from OnEnter leaves
	/// its own target as the current state.
	/// </summary>
	public void GotoState(State<TOwner, TMessage> state) {
		state.owner = owner;
		state.fsm = this;
		
		if (currentState != null) {
			currentState.OnExit();
		}
		
		currentState = state;
		state.OnEnter();
	}
	
	/// <summary>
	/// Runs the global state, then the current state, then any timer events that are due.
	/// </summary>
	public void Update() {
		globalState.Update();
		currentState.Update();
		timer.Update();
	}
	
	/// <summary>
	/// The current state sees the message first; the global state gets it only if the current
	/// state returns false.
	/// </summary>
	public bool OnMessage(TMessage message) {
		if (currentState.OnMessage(message)) {
			return true;
		}
		return globalState.OnMessage(message);
	}
	
	public FSMTimer GetTimer() {
		return timer;
	}
}
