/*
 * Sets progress to the number of profile ships whose createTime is ready, recounting on Start and
 * whenever a ship is created, then checks for completion.
 */
using System.Linq;

public class BuilderAchievment : Achievment
{
    private void Start()
    {
        CheckShips();
    }

    private void OnEnable()
    {
        Messenger.AddListener<Ship>(Profile.EventType.ShipCreated, OnShipCreated);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener<Ship>(Profile.EventType.ShipCreated, OnShipCreated);
    }

    private void OnShipCreated(Ship ship)
    {
        CheckShips();
    }

    private void CheckShips()
    {
        var shipsList = Profile.instance.ships.Where(s => s.createTime.ready).ToList();
        // This is an assignment, not an addition, because the whole count is recomputed each time.
        parent.currentValue = shipsList.Count();
        Check();
    }
}
