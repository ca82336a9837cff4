/*
 * Counts distinct ports entered, storing each visited port name as a child of the parent's "ports"
 * field so the list persists with the asset. Progress always equals the number of stored ports.
 * CheckValues sets maxValue to the number of PortCellInfo assets.
 */
using UnityEngine;

public class ExplorerAchievment : Achievment
{
    private Node ports { get { return parent.fields["ports"]; } }

    private void OnEnable()
    {
        Messenger.AddListener<PortCellInfo>(Port.EventType.Enter, GetInPort);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener<PortCellInfo>(Port.EventType.Enter, GetInPort);
    }

    private void GetInPort(PortCellInfo portCellInfo)
    {
        if (!parent.isCompleted)
        {
            Node[] portsChildren = ports.children;

            // With no stored ports the new one is added directly. Otherwise it is added only if no
            // stored child has the same name, so re-entering a port never counts twice.
            if (portsChildren.Length > 0)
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
        parent.currentValue = ports.children.Length;
        Check();
    }

    public override void CheckValues()
    {
        base.CheckValues();
        var portInfos = Assets.GetItems<PortCellInfo>();
        if (portInfos != null && portInfos.Count() > 0)
        {
            // When no port assets exist, maxValue keeps its earlier value rather than becoming
            // zero.
            parent.maxValue = portInfos.Count();
        }
    }
}
