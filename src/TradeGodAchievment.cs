/*
 * Adds the money from each Trade event to progress, so completion comes when the traded total
 * reaches maxValue.
 */
using UnityEngine;

public class TradeGodAchievment : Achievment
{
    public enum EventType
    {
        Trade
    }

    private void OnEnable()
    {
        Messenger.AddListener<int>(EventType.Trade, OnSell);
    }
    private void OnDisable()
    {
        Messenger.RemoveListener<int>(EventType.Trade, OnSell);
    }

    private void OnSell(int money)
    {
        AddProgressAndCheck(money);
    }
}
