// Stand-in for the Unibill billing plug-in (Unibiller): no store is reached and nothing is ever paid.
// Initialise reports ready, purchases are refused, restoring restores nothing; only a test's own call records a purchase.

using System;
using System.Collections.Generic;

/// <summary>
/// State the biller reports when it is ready.
/// </summary>

public enum UnibillState
{
	SUCCESS,
	FAILED,
}

/// <summary>
/// Item named by the purchase events.
/// </summary>

public class PurchasableItem
{
	/// <summary>
	/// Purchasable item's identifier.
	/// </summary>

	public readonly string name;

	internal PurchasableItem (string id) { name = id; }
}

/// <summary>
/// Billing entry point. It answers unpaid: purchase counts stay 0 unless a test records one.
/// </summary>

static public class Unibiller
{
	static Dictionary<string, int> mCounts = new Dictionary<string, int>();

	/// <summary>
	/// Raised by Initialise.
	/// </summary>

	static public event Action<UnibillState> onBillerReady;

	/// <summary>
	/// Raised only by TestRecordPurchase.
	/// </summary>

	static public event Action<PurchasableItem> onPurchaseComplete;

	/// <summary>
	/// Raised only by TestRecordRefund.
	/// </summary>

	static public event Action<PurchasableItem> onPurchaseRefunded;

	/// <summary>
	/// Raised by restoreTransactions.
	/// </summary>

	static public event Action<bool> onTransactionsRestored;

	/// <summary>
	/// Reports the biller ready (SUCCESS).
	/// </summary>

	static public void Initialise (object config)
	{
		if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
	}

	/// <summary>
	/// The purchase is refused: nothing completes and no event is raised.
	/// </summary>

	static public void initiatePurchase (string purchasableId, string developerPayload) { }

	/// <summary>
	/// Number of recorded purchases of the item: 0 unless a test recorded one.
	/// </summary>

	static public int GetPurchaseCount (string purchasableId)
	{
		int count = 0;
		if (purchasableId != null) mCounts.TryGetValue(purchasableId, out count);
		return count;
	}

	/// <summary>
	/// Restores nothing and reports success.
	/// </summary>

	static public void restoreTransactions ()
	{
		if (onTransactionsRestored != null) onTransactionsRestored(true);
	}

	/// <summary>
	/// Test hook: record a purchase of the item (count 1) and raise onPurchaseComplete.
	/// </summary>

	static public void TestRecordPurchase (string id)
	{
		mCounts[id] = 1;
		if (onPurchaseComplete != null) onPurchaseComplete(new PurchasableItem(id));
	}

	/// <summary>
	/// Test hook: record a refund of the item (count 0) and raise onPurchaseRefunded.
	/// </summary>

	static public void TestRecordRefund (string id)
	{
		mCounts.Remove(id);
		if (onPurchaseRefunded != null) onPurchaseRefunded(new PurchasableItem(id));
	}

	/// <summary>
	/// Test hook: clear recorded purchases and every event handler.
	/// </summary>

	static public void Reset ()
	{
		mCounts.Clear();
		onBillerReady = null;
		onPurchaseComplete = null;
		onPurchaseRefunded = null;
		onTransactionsRestored = null;
	}
}
