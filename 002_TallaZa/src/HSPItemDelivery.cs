/*
 * Provides an immutable holder for delivered-item fields and two native calls. The first is a
 * callback-based request whose callback receives a transaction id, a list of HSPItemInfo and a
 * receipt string. The second is a synchronous finish call that takes a transaction id and item
 * sequences and returns the native bool.
 */
using UnityEngine;
using System.Collections.Generic;

public class HSPItemDelivery
{
	#region Interfaces

	/// <summary>
	/// Every field is set only in the constructor and exposed through getters, so an instance never
	/// changes after creation.
	/// </summary>
	public class HSPItemInfo
	{
		private string	mItemId			=	null;
		private long	mItemSequence	=	0;
		private int		mQuantity		=	0;
		private string	mStoreId		=	null;
		private long	mSentMemberNo	=	0;

		public HSPItemInfo (string itemId, long itemSequence, int quantity, string storeId, long sentMemberNo) {
			mItemId = itemId;
			mItemSequence = itemSequence;
			mQuantity = quantity;
			mStoreId = storeId;
			mSentMemberNo = sentMemberNo;
		}
		
		public string GetItemId() { return mItemId; }
		public long GetItemSequence() { return mItemSequence; }
		public int GetQuantity() { return mQuantity; }
		public string GetStoreId() { return mStoreId; }
		public long GetSentMemberNo() { return mSentMemberNo; }
	}

	public interface HSPRequestItemDeliveryCB {
		void OnRequestItemDelivery(HSPResult result, long transactionId, List<HSPItemInfo> itemInfoList, string receipt);
	}

	public static void RequestItemDelivery (HSPRequestItemDeliveryCB callback) {
		HSPUnityPlugin.Log("[HSPItemDelivery] RequestItemDelivery");
        int handlerNum = HSPUnityPluginController.getHandlerNum();
        if (callback != null) {
            HSPUnityPluginController.sHandlerMap.Add(handlerNum, callback);
        }
        HSPUnityPluginController.hsp_itemDelivery_requestItemDelivery(handlerNum);
    }

	public static bool FinishItemDelivery (long transactionId, List<long> itemSequences) {
		HSPUnityPlugin.Log("[HSPItemDelivery] FinishItemDelivery");
		
		// Sequences are copied into a long array in list order; an empty list sends a zero-length
		// array, and a null list throws at Count.
		long[] itemSequencesArray = new long[itemSequences.Count];
		
		int i = 0;
		foreach(long itemSequence in itemSequences)
		{
			itemSequencesArray[i] = itemSequence;
			i++;
		}
		return HSPUnityPluginController.hsp_itemDelivery_finishItemDelivery(transactionId, itemSequencesArray);
	}
	
	#endregion
}
