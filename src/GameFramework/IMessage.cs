namespace GameFramework
{
    /// <summary>
    /// What Facade delivers: the message name, its body and an optional type argument.
    /// </summary>
    public interface IMessage
    {
        string Name { get; }
        object Body { get; }
        object Type { get; }
    }

    public class Message : IMessage
    {
        public Message(string name, object body, object type)
        {
            Name = name;
            Body = body;
            Type = type;
        }

        public string Name { get; private set; }
        public object Body { get; private set; }
        public object Type { get; private set; }
    }
}
