/*
 * Fans out player coin, heart and item changes and background-sales completion from the current
 * street and game manager to every registered BuildingIconController. Receivers register through
 * AddReceiver, which subscribes to those events the first time the street data is available, and
 * later receivers share that same subscription. Each event handler loops over the receiver set and
 * skips entries that compare equal to null. OnDestroy detaches the handlers again.
 */
using System.Collections.Generic;
using TallaZa.Data;
using UnityEngine;

public class BuildingIconKeyEventNotifier : SE9Singleton<BuildingIconKeyEventNotifier>
{
    /// <summary>
    /// A set, so adding the same controller twice keeps one entry, and that controller is notified
    /// once per event.
    /// </summary>
    private readonly HashSet<BuildingIconController> receivers = new HashSet<BuildingIconController>();

    private LSGameManager gameManager;
    private StreetContext street;
    /// <summary>
    /// Set only after all four handlers are attached, so while it is false each AddReceiver call
    /// tries to subscribe again.
    /// </summary>
    private bool subscribed = false;

    private void Awake()
    {
        this.gameManager = LSGameManager.Instance;
    }

    public void AddReceiver(BuildingIconController receiver)
    {
        this.receivers.Add(receiver);
        // If the street, player or items were not loaded on an earlier call, this retries. The
        // receiver stays registered either way and starts getting events once a later call
        // succeeds.
        if (!this.subscribed)
        {
            this.SubscribeKeyEvents();
        }
    }

    public void RemoveReceiver(BuildingIconController receiver)
    {
        this.receivers.Remove(receiver);
    }

    private void SubscribeKeyEvents()
    {
        if (this.gameManager == null)
        {
            Debug.LogWarning("game manager destroyed?");
            return;
        }

        // Kept so that OnDestroy detaches from the same street objects it attached to.
        this.street = LSGameManager.GameContext.Street;
        if (this.street == null)
        {
            Debug.LogWarning("street not yet loaded");
            return;
        }

        var player = this.street.Player;
        var items = this.street.PlayerItems;
        if (player == null || items == null)
        {
            Debug.LogWarning("requried data not yet loaded");
            return;
        }

        player.OnCoinChanged += this.OnCoinChanged;
        player.OnHeartChanged += this.OnHeartChanged;
        items.OnItemChanged += this.OnItemChanged;
        this.gameManager.OnBackgroundSalesProcessed += this.OnBackgroundSalesProcessed;

        this.subscribed = true;
    }

    private void OnCoinChanged()
    {
        foreach (var receiver in this.receivers)
        {
            // Unity objects destroyed without a RemoveReceiver call compare equal to null and are
            // skipped.
            if (receiver == null)
            {
                continue;
            }
            receiver.OnCoinChanged();
        }
    }

    private void OnHeartChanged()
    {
        foreach (var receiver in this.receivers)
        {
            if (receiver == null)
            {
                continue;
            }
            receiver.OnHeartChanged();
        }
    }

    private void OnItemChanged(int itemId, int quantity)
    {
        foreach (var receiver in this.receivers)
        {
            if (receiver == null)
            {
                continue;
            }
            receiver.OnItemChanged(itemId, quantity);
        }
    }

    private void OnBackgroundSalesProcessed()
    {
        foreach (var receiver in this.receivers)
        {
            if (receiver == null)
            {
                continue;
            }
            receiver.OnBackgroundSalesProcessed();
        }
    }

    private void OnDestroy()
    {
        if (this.subscribed)
        {
            if (this.street != null)
            {
                var items = this.street.PlayerItems;
                if (items != null)
                {
                    items.OnItemChanged -= this.OnItemChanged;
                }
            }

            if (this.street != null)
            {
                var player = this.street.Player;
                if (player != null)
                {
                    player.OnCoinChanged -= this.OnCoinChanged;
                    player.OnHeartChanged -= this.OnHeartChanged;
                }
            }

            if (this.gameManager != null)
            {
                this.gameManager.OnBackgroundSalesProcessed -= this.OnBackgroundSalesProcessed;
            }
        }
    }
}
