/// <summary>
/// One state of a battle character's finite-state machine. The owner (Monster or Enemy) registers
/// itself as entity, keys the state by StateID, calls Enter when switching to it, Execute each frame
/// while it is current and Exit when switching away.
/// </summary>
[System.Serializable]
public abstract class FSMState<TEntity, TStateEnum>
{
	protected TEntity entity;

	public abstract TStateEnum StateID { get; }

	public void RegisterState(TEntity owner)
	{
		entity = owner;
	}

	public abstract void Enter();
	public abstract void Execute();
	public abstract void Exit();
}
