/// <summary>
/// Game task asset whose completion flag lives in its node. Every assignment, even one that repeats
/// the same value, broadcasts Completed or Uncompleted through Messenger with the asset.
/// </summary>
public class AGameTasks : Asset
{
    public enum EventType
    {
        Completed,
        Uncompleted,
    }

    public bool isCompleted
    {
        get { return node["completed"].boolean; }
        set
        {
            node["completed"].boolean = value;
            if (value)
            {
                Messenger.Invoke(EventType.Completed, this);
            }
            else
            {
                Messenger.Invoke(EventType.Uncompleted, this);
            }
        }
    }
}
