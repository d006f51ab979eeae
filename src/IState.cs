using System;

/// <summary>
/// Monster is 0, so an unset UserAvatarType reads as Monster.
/// </summary>
public enum UserAvatarType
{
	Monster = 0,
	Facebook
};

public interface IState
{

    StateNode getStateParentNode();

    /// <summary>
    /// Determines whether this instance can enter.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance can enter; otherwise, <c>false</c>.
    /// </returns>
    bool canEnter();

    /// <summary>
    /// Setup State when enter this state.
    /// </summary>
    void setup(Action<bool> onCompleted, object data = null);

    bool cleanup();

    /// <summary>
    /// Receives the state about to be entered, so the returned data can depend on it.
    /// </summary>
    object getData(IState nextStage);

    GUIController getController();
    
};
