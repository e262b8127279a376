/*
 * Handles store purchases of two products, the full version and extra points, through Unibiller.
 * The first instance survives scene loads, registers the billing callbacks in Awake and then
 * initialises the biller. Later instances destroy themselves. Once the biller reports success, the
 * static Buy methods can start purchases on the Google Android marketplace, and completed or
 * refunded purchases update PlayerProfile.
 */
using UnityEngine;

/// <summary>
/// Custom In-Game Purchasing integration. This script should only be added to iOS and Android builds.
/// </summary>

public class IAP : MonoBehaviour
{
	public const string fullVersion = "full";
	public const string extraPoints = "points";

	/// <summary>
	/// Set only when the biller reports success; until then both Buy methods do nothing.
	/// </summary>
	static bool mSupported = false;

	public static IAP instance = null;

	static public bool isUsable { get { return (UIVersion.marketplace != UIVersion.Marketplace.AndroidAmazon); } }

	/// <summary>
	/// Begin the process of buying an app upgrade.
	/// </summary>

	static public void BuyFullVersion ()
	{
		// Does nothing if the full version is already owned, if the marketplace isn't Google's, or
		// if the biller isn't ready.
		if (!UIVersion.fullVersion && UIVersion.marketplace == UIVersion.Marketplace.AndroidGoogle && mSupported)
		{
			Unibiller.initiatePurchase(fullVersion, string.Empty);
		}
	}

	/// <summary>
	/// Begin the process of purchasing extra points in the store.
	/// </summary>

	static public void BuyExtraPoints ()
	{
		if (!PlayerProfile.extraPoints && UIVersion.marketplace == UIVersion.Marketplace.AndroidGoogle && mSupported)
		{
			Unibiller.initiatePurchase(extraPoints, string.Empty);
		}
	}

	/// <summary>
	/// Register callbacks.
	/// </summary>

	void Awake ()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);

			// All handlers are attached before Unibiller.Initialise at the end, so they are in
			// place when initialisation reports back.
			Unibiller.onBillerReady += delegate(UnibillState state) 
            {
                if (state == UnibillState.SUCCESS)
                {
					mSupported = true;

					if (UIVersion.marketplace == UIVersion.Marketplace.AndroidGoogle)
					{
	                    // A nonzero purchase count means the item was bought, so ownership is
	                    // re-derived from the store each time the biller becomes ready.
	                    if (Unibiller.GetPurchaseCount(fullVersion) != 0)
	                    {
							PlayerProfile.accessLevel = PlayerProfile.AccessLevel.Purchased;
	                    }
						
	                    if (Unibiller.GetPurchaseCount(extraPoints) != 0)
	                    {
							PlayerProfile.extraPoints = true;
	                    }
					}

                    // "Restore" holds the version whose restore succeeded. With a stored 0 and a
                    // version of 3, a restore runs, and the restored handler then stores 3.
                    if (PlayerPrefs.GetInt("Restore", 0) < UIVersion.version)
                    {
                        Unibiller.restoreTransactions();
                    }
                }
            };

            Unibiller.onPurchaseComplete += delegate(PurchasableItem state)
            {
				if (state.name == fullVersion)
				{
					PlayerProfile.accessLevel = PlayerProfile.AccessLevel.Purchased;
				}
				else if (state.name == extraPoints)
				{
					PlayerProfile.extraPoints = true;
				}
            };

            Unibiller.onPurchaseRefunded += delegate(PurchasableItem state)
            {
				if (state.name == fullVersion)
				{
					PlayerProfile.accessLevel = PlayerProfile.AccessLevel.Downloaded;
				}
				else if (state.name == extraPoints)
				{
					PlayerProfile.extraPoints = false;
				}
            };

            Unibiller.onTransactionsRestored += delegate(bool state)
            {
                // Saved only on success, so a failed restore is tried again the next time the
                // biller is ready.
                if (state) PlayerPrefs.SetInt("Restore", UIVersion.version);
            };

			Unibiller.Initialise(null);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Clear the instance pointer.
	/// </summary>

	void OnDestroy () { if (instance == this) instance = null; }
}
