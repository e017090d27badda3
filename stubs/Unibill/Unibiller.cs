// Stands in for the Unibill store plug-in (Unibiller, UnibillState, PurchasableItem,
// Unibill.PurchaseEvent). The store is ready at once with the game's packs, nothing is ever paid:
// every purchase count is 0, a purchase fails as unpaid and a restore finds nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public enum UnibillState
{
    SUCCESS,
    CRITICAL_ERROR
}

public class PurchasableItem
{
    public string Id { get; private set; }
    public string localizedPriceString { get; private set; }

    internal PurchasableItem(string id, string price)
    {
        Id = id;
        localizedPriceString = price;
    }

    public override string ToString()
    {
        return Id;
    }
}

namespace Unibill
{
    public class PurchaseEvent
    {
    }
}

public static class Unibiller
{
    // The game's packs: the PURCHASEITEM elements of its XML repository (PURCHASEID, PRICE).
    const string InventoryAsset = "XML/PURCHASEITEM";

    static readonly Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();

    public static event Action<UnibillState> onBillerReady;
    public static event Action<PurchasableItem> onPurchaseComplete;
    public static event Action<Unibill.PurchaseEvent> onPurchaseCompleteEvent;

    public static PurchasableItem[] AllPurchasableItems { get; private set; } = new PurchasableItem[0];

    public static void Initialise()
    {
        UnibillState state = UnibillState.SUCCESS;
        try
        {
            var items = new List<PurchasableItem>();
            var asset = Resources.Load(InventoryAsset) as TextAsset;
            if (asset == null)
                throw new InvalidOperationException("missing data file");
            var doc = new XmlDocument();
            doc.LoadXml(asset.text);
            foreach (XmlElement e in doc.SelectNodes("//PURCHASEITEM"))
            {
                double price;
                double.TryParse(e.GetAttribute("PRICE"), NumberStyles.Float, CultureInfo.InvariantCulture, out price);
                items.Add(new PurchasableItem(e.GetAttribute("PURCHASEID"), "$" + price.ToString("0.00", CultureInfo.InvariantCulture)));
            }
            AllPurchasableItems = items.ToArray();
        }
        catch (Exception e)
        {
            Debug.Log("Unibill: cannot read the inventory " + InventoryAsset + ": " + e.Message);
            AllPurchasableItems = new PurchasableItem[0];
            state = UnibillState.CRITICAL_ERROR;
        }
        if (onBillerReady != null)
            onBillerReady(state);
    }

    public static int GetPurchaseCount(string id)
    {
        lock (purchaseCounts)
        {
            int n;
            return id != null && purchaseCounts.TryGetValue(id, out n) ? n : 0;
        }
    }

    public static void initiatePurchase(string id)
    {
        Debug.Log("Unibill: purchase of " + id + " failed: not paid");
    }

    public static void restoreTransactions()
    {
        Debug.Log("Unibill: no transactions to restore");
    }

    // Only a test's own call may mark an item bought; no start or setting calls this.
    public static void SetBoughtForTest(string id, bool bought)
    {
        lock (purchaseCounts)
            purchaseCounts[id] = bought ? 1 : 0;
    }
}
