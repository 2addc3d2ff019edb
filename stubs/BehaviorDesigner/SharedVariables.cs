// Stand-in for the Behavior Designer plug-in: shared variables (BehaviorDesigner.Runtime).
namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// A tree variable whatever its type, as the BehaviorTree holds it by name.
    /// </summary>
    public abstract class SharedVariable
    {
        public abstract object GetValue();
        public abstract void SetValue(object value);
    }

    public abstract class SharedVariable<T> : SharedVariable
    {
        protected T mValue;
        public T Value { get => mValue; set => mValue = value; }

        public override object GetValue() => mValue;
        public override void SetValue(object value) { mValue = (T)value; }
    }

    public class SharedInt : SharedVariable<int>
    {
    }

    public class SharedBool : SharedVariable<bool>
    {
    }

    public class SharedVector2 : SharedVariable<UnityEngine.Vector2>
    {
    }
}
