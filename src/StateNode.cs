/// <summary>
/// Holds a state's parent; a null parent ends State's ancestor walk.
/// </summary>
public class StateNode 
{
    public IState parentState;

    public StateNode(IState parentStateIn)
    {
        parentState = parentStateIn;
    }
}
