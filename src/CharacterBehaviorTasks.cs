using BehaviorDesigner.Runtime.Tasks;

/// <summary>
/// Base of the action tasks of a character of type T: character is the T component of the tree's
/// GameObject.
/// </summary>
public class CharacterBehaviorAction<T> : Action
{
    protected T character;

    public override void OnAwake()
    {
        character = gameObject.GetComponent<T>();
    }
}

/// <summary>
/// Base of the conditional tasks of a character of type T; one that does not check anything fails.
/// </summary>
public class CharacterBehaviorConditional<T> : Conditional
{
    protected T character;

    public override void OnAwake()
    {
        character = gameObject.GetComponent<T>();
    }

    public override TaskStatus OnUpdate()
    {
        return TaskStatus.Failure;
    }
}
