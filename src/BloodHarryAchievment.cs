/// <summary>
/// Counts battle wins toward the parent's maxValue. Each win, reported either through the
/// server-profile event or the server battle event, adds one and checks for completion. A lost
/// battle, reported with the server profile, assigns 0 to the parent's currentValue. All three
/// subscriptions exist only while this component is enabled.
/// </summary>
public class BloodHarryAchievment : Achievment
{
    private void OnEnable()
    {
        Messenger.AddListener<ServerProfile>(GameServerManager.EventType.LoseBattleServerProfile, OnLoseBattleServerProfile);
        Messenger.AddListener<ServerProfile>(GameServerManager.EventType.WinBattleServerProfile, OnWinBattleServerProfile);
        Messenger.AddListener<ServerEventBattle>(GameServerManager.EventType.WinBattleServerEvent, OnWinBattleServerEvent);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener<ServerProfile>(GameServerManager.EventType.LoseBattleServerProfile, OnLoseBattleServerProfile);
        Messenger.RemoveListener<ServerProfile>(GameServerManager.EventType.WinBattleServerProfile, OnWinBattleServerProfile);
        Messenger.RemoveListener<ServerEventBattle>(GameServerManager.EventType.WinBattleServerEvent, OnWinBattleServerEvent);
    }

    private void OnLoseBattleServerProfile(ServerProfile sp)
    {
        parent.currentValue = 0;
    }

    private void OnWinBattleServerProfile(ServerProfile sp)
    {
        AddProgressAndCheck(1);
    }

    private void OnWinBattleServerEvent(ServerEvent se)
    {
        AddProgressAndCheck(1);
    }
}
