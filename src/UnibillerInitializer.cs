/*
 * Starts the biller and, once ready, logs the state, item count and second item's price, then
 * subscribes a handler logging each completed purchase.
 */
using UnityEngine;

public class UnibillerInitializer : MonoBehaviour 
{
  
	void Start () 
    {
        Unibiller.onBillerReady += HandleonBillerReady;
        Unibiller.Initialise();
	}

    void HandleonBillerReady(UnibillState obj)
    {
        Debug.Log(obj);
        Debug.Log(Unibiller.AllPurchasableItems.Length);
        // Needs at least two purchasable items.
        Debug.Log(Unibiller.AllPurchasableItems[1].localizedPriceString);
        Unibiller.onPurchaseComplete+=HandleonPurchaseComplete;        
    }

    void HandleonPurchaseComplete(PurchasableItem obj)
    {
        Debug.Log("Purchase Complete: "+obj);
    }

    void Update()
    {
    }

}
