/*
 * Counts distinct ports entered since travel resources were last collected. Visited port names are
 * stored as children of the parent's "ports" field, and progress is set to their count. Collecting
 * travel resources removes them all and assigns 0 to currentValue.
 */
using UnityEngine;

public class WindCatcherAchievment : Achievment
{
    private Node ports { get { return parent.fields["ports"]; } }

    private void OnEnable()
    {
        Messenger.AddListener<PortCellInfo>(Port.EventType.Enter, GetInPort);
        Messenger.AddListener(GameResourceInfo.EventType.CollectTravelResources, OnCollectRum);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener<PortCellInfo>(Port.EventType.Enter, GetInPort);
        Messenger.RemoveListener(GameResourceInfo.EventType.CollectTravelResources, OnCollectRum);
    }

    private void OnCollectRum()
    {
        CleanPorts();
    }

    private void GetInPort(PortCellInfo portCellInfo)
    {
        if (!parent.isCompleted)
        {
            Node[] portsChildren = ports.children;

            // A port whose name is already stored is skipped, so entering the same port twice adds
            // nothing. An empty list goes straight to adding.
            if(portsChildren.Length > 0)
            {     
                bool containsPort = false;
                foreach (var child in portsChildren)
                {
                    if (child.name == portCellInfo.name)
                    {
                        containsPort = true;
                    }
                }
                if (!containsPort)
                {
                    AddPortAndCheckComplete(portCellInfo);
                }
            }

            else
            {
                AddPortAndCheckComplete(portCellInfo);
            }
        }
    }
    private void AddPortAndCheckComplete(PortCellInfo portCellInfo)
    {
        Node portNode = ports.Add(portCellInfo.name);
        portNode["visited"].boolean = true;
        // Progress is the stored count, not an increment; for example, three stored names give a
        // currentValue of 3.
        parent.currentValue = ports.children.Length;
        Check();
    }

    private void CleanPorts()
    {
        ports.RemoveAll();
        parent.currentValue = 0;
    }
}
