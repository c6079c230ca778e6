// Stand-in for the app store's billing (in-app purchase of coin packs). Not the store; a plain
// stand-in that always answers unpaid: Buy() gives nothing, and only a test's own call to
// CompletePaidPurchaseForTest() completes a purchase.
using System;
using UnityEngine;

public class CoinPackStore : MonoBehaviour
{
    public int pack;
    public Action<int> onPurchaseComplete;

    public void Buy()
    {
        Debug.Log("Store: payment for coin pack " + pack + " refused (unpaid); no coins given");
    }

    public void CompletePaidPurchaseForTest()
    {
        onPurchaseComplete?.Invoke(pack);
    }
}
