/*
 * Adds the money amount of each mini-game win to progress, so maxValue is a money total, not a
 * count of wins.
 */
using UnityEngine;

public class LuckyAchievment : Achievment
{

    public enum EventType
    {
        MiniGameWin
    }

    private void OnEnable()
    {
        Messenger.AddListener<int>(EventType.MiniGameWin, OnWinMiniGame);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener<int>(EventType.MiniGameWin, OnWinMiniGame);
    }

    private void OnWinMiniGame(int money)
    {
        AddProgressAndCheck(money);
    }
}
