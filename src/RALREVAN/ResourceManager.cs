/*
 * Holds resource counts, the set of seen resource codes and pending confirmable transactions, in
 * two copies: one for the home world and one for a foreign world. GetPersistentData picks the copy
 * for each operation. It chooses home when IsInHomeWorld says so or when the caller passes
 * bAlwaysHomeWorld. Counts change through SetResourceCount, which marks the code seen, notifies
 * LevelManager for XP codes and EventHandler, and requests a save; adding, subtracting and
 * applying transactions all go through it. Transactions use negative counts for costs and positive
 * counts for gains, and confirmable ones wait in a per-context table until they are confirmed,
 * invalidated or settled in bulk.
 */
using System;
using System.Collections.Generic;

using Google.Protobuf;

using RALREVAN.Util;

namespace RALREVAN
{
    public class ResourceManager : GameComponent
    {
		// Public Enums

        public enum ConfirmableTransactionType
        {
            /// <summary>
            /// Applied as soon as it is stored. Confirming just drops the record, while
            /// invalidation or a failed bulk check applies the negated transaction.
            /// </summary>
            ApplyTransactionImmediately_ReverseIfUnableToConfirm = 0,
            /// <summary>
            /// Stored only, then applied when confirmed and dropped without effect otherwise.
            /// </summary>
            ApplyTransactionOnConfirmation_DiscardIfUnableToConfirm = 1
        };

		// Private Static Variables

		private static ResourceManager s_instance;

		// Private Members

        private PersistentData m_pData_HomeWorld = new PersistentData();
        /// <summary>
        /// Selected only while IsInHomeWorld returns false and the caller has not forced the home
        /// world; Shutdown empties its counts and seen set.
        /// </summary>
        private PersistentData m_pData_ForeignWorld = new PersistentData();

		// Constructors

        public ResourceManager()
		{
			s_instance = this;
		}

		// Static Constructors

        static ResourceManager()
		{

		}

		// GameComponent Implementation

		public static ResourceManager Get
		{
			get { return s_instance; }
		}

        ~ResourceManager()
		{
			// Clears the shared instance only when it still refers to this object.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

        public void WriteToRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
        {
            // Mode 1 skips resources; ReadFromRestoreCode skips the same mode, so writing and
            // reading stay matched.
            if (iMode == 1)
                return;

            // pMessage must be a ResourcesContextData; otherwise the as-cast yields null and the
            // assignment at the end throws.
            ResourcesContextData pResourcesContextData = pMessage as ResourcesContextData;
            ResourceManagerData pResourceManagerData = new ResourceManagerData();

            // Serialises the home-world copy directly, whatever world is current.
            pResourceManagerData.ResourceCollection = m_pData_HomeWorld.m_pResourceCollection.WriteData(iMode);

            foreach (string strResourceCode in m_pData_HomeWorld.m_set_strResourcesSeen)
                pResourceManagerData.ResourcesSeen.Add(strResourceCode);

            // The pending table is flattened into four index-aligned lists: context, transaction,
            // type as int and home-world flag. ReadFromRestoreCode rebuilds each entry from the
            // same index in every list.
            foreach (KeyValuePair<string, PersistentData.ConfirmableTransaction> pKeyValuePair in m_pData_HomeWorld.m_dct_strContext_to_pUnconfirmedTransaction)
            {
                pResourceManagerData.KeysContextsToUnconfirmedTransactions.Add(pKeyValuePair.Key.ToString());
                pResourceManagerData.ValuesContextsToUnconfirmedTransactions.Add(pKeyValuePair.Value.Transaction.WriteData(iMode));
                pResourceManagerData.ValuesContextsToUnconfirmedTransactionTypes.Add((int)pKeyValuePair.Value.Type);
                pResourceManagerData.ValuesContextsToUnconfirmedTransactionAlwaysHomeWorld.Add(pKeyValuePair.Value.AlwaysHomeWorld);
            }

            // The nested message is stored as bytes, so reading has to MergeFrom it into a fresh
            // ResourceManagerData.
            pResourcesContextData.ResourceManagerData = pResourceManagerData.ToByteString();
        }

        public void ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
        {
            if (iMode == 1)
                return;

            ResourcesContextData pResourcesContextData = pMessage as ResourcesContextData;
            ResourceManagerData pResourceManagerData = new ResourceManagerData();
            pResourceManagerData.MergeFrom(pResourcesContextData.ResourceManagerData);

            // Fills whichever copy GetPersistentData selects at read time.
            this.GetPersistentData().m_pResourceCollection = new ResourceCollection(iMode, pResourceManagerData.ResourceCollection);

            // Saved codes are added to the existing set instead of replacing it, so codes already
            // marked stay marked.
            for (int i = 0, iCount = pResourceManagerData.ResourcesSeen.Count; i < iCount; i++)
                this.GetPersistentData().m_set_strResourcesSeen.Add(pResourceManagerData.ResourcesSeen[i]);

            // The pending table, unlike the seen set, is emptied first so it ends up exactly as
            // saved. Add throws if the saved lists repeat a context.
            this.GetPersistentData().m_dct_strContext_to_pUnconfirmedTransaction.Clear();
            for (int i = 0; i < pResourceManagerData.KeysContextsToUnconfirmedTransactions.Count; i++)
            {
                string strContext = pResourceManagerData.KeysContextsToUnconfirmedTransactions[i];
                ResourceCollection pTransaction = new ResourceCollection(iMode, pResourceManagerData.ValuesContextsToUnconfirmedTransactions[i]);
                // The type was saved as an int; 0 and 1 cast back to the two enum members.
                ConfirmableTransactionType eType = (ConfirmableTransactionType)pResourceManagerData.ValuesContextsToUnconfirmedTransactionTypes[i];
                bool bAlwaysHomeWorld = pResourceManagerData.ValuesContextsToUnconfirmedTransactionAlwaysHomeWorld[i];

                PersistentData.ConfirmableTransaction pConfirmableTransaction = new PersistentData.ConfirmableTransaction();
                pConfirmableTransaction.Transaction = pTransaction;
                pConfirmableTransaction.Type = eType;
                pConfirmableTransaction.AlwaysHomeWorld = bAlwaysHomeWorld;

                this.GetPersistentData().m_dct_strContext_to_pUnconfirmedTransaction.Add(strContext, pConfirmableTransaction);
            }
        }

        public void InitializeForNewGame(string strStartingResources)
        {
            // Every starting code is marked seen, even one whose parsed count is zero.
            Dictionary<string, long> dct_strStartingResources = Text.GetLongCountMapFromString(strStartingResources);
            GetPersistentData().m_pResourceCollection = new ResourceCollection(dct_strStartingResources);

            foreach (KeyValuePair<string, long> pKeyValuePair in dct_strStartingResources)
                GetPersistentData().m_set_strResourcesSeen.Add(pKeyValuePair.Key.ToString());
        }

		// Public Methods

        public ResourceCollection GetFullResourceCollection(bool bAlwaysHomeWorld = false)
        {
            return GetPersistentData(bAlwaysHomeWorld).m_pResourceCollection;
        }

        public long GetResourceCount(string strResourceCode, bool bAlwaysHomeWorld = false)
        {
            return GetPersistentData(bAlwaysHomeWorld).m_pResourceCollection.GetResourceCount(strResourceCode);
        }

        public virtual void SetResourceCount(string strResourceCode, long iAmount, bool bAlwaysHomeWorld = false)
        {
            // The count is stored before the notifications, so LevelManager and EventHandler
            // listeners read the new value. Each call also marks the code seen and requests a save
            // of the Resources context, even for a zero change.
            GetPersistentData(bAlwaysHomeWorld).m_pResourceCollection.SetResourceCount(strResourceCode, iAmount);
            GetPersistentData(bAlwaysHomeWorld).m_set_strResourcesSeen.Add(strResourceCode);

            if (Get.IsResourceCodeAnXPType(strResourceCode))
                LevelManager.Get.Notify_XPChanged(strResourceCode, bAlwaysHomeWorld);

            EventHandler.Get.Notify_ResourcesChanged(strResourceCode);

            GameSaver.Get.RequestSave(SaveGameContexts.Get.Resources);
        }

        public virtual void AddResourceCount(string strResourceCode, long iAmount, bool bAlwaysHomeWorld = false)
        {
            // Reads from the same copy and writes back the sum through SetResourceCount, so the
            // notifications and the save fire. With 30 held, adding -50 passes -20.
            SetResourceCount(strResourceCode, GetPersistentData(bAlwaysHomeWorld).m_pResourceCollection.GetResourceCount(strResourceCode) + iAmount, bAlwaysHomeWorld);
        }

        public void SubtractResourceCount(string strResourceCode, long iAmount, bool bAlwaysHomeWorld = false)
        {
            // Mirror of AddResourceCount: with 3 held, subtracting 5 passes -2 to
            // SetResourceCount, with no check against the held amount here.
            SetResourceCount(strResourceCode, (GetPersistentData(bAlwaysHomeWorld).m_pResourceCollection.GetResourceCount(strResourceCode) - iAmount), bAlwaysHomeWorld);
        }

        public bool CanAffordTransaction(ResourceCollection pTransaction, bool bAlwaysHomeWorld = false)
        {
            // The debug option makes every affordability check return true.
            if (DebugOptions.Get.EverythingIsFree)
                return true;

            if (pTransaction == null)
                return true; // Null transaction can be afforded!

            foreach (string strResourceCode in pTransaction.GetResourceCodes())
            {
                // Costs are negative, so negating gives the amount required. A -50 gold entry with
                // 30 held checks 50 > 30 and fails; a gain negates below zero and passes whenever
                // the held count is zero or more.
                if ((-pTransaction.GetResourceCount(strResourceCode)) > GetResourceCount(strResourceCode, bAlwaysHomeWorld))
                    return false; // Each resource has to be afforded
            }

            return true;
        }

        public bool CanAffordPartOfTransaction(string strResourceCode, ResourceCollection pTransaction, bool bAlwaysHomeWorld = false)
        {
            if (DebugOptions.Get.EverythingIsFree)
                return true;

            if (pTransaction == null)
                return true; // Null transaction can be afforded!

            // Checks only strResourceCode and ignores the rest of the transaction.
            if ((-pTransaction.GetResourceCount(strResourceCode)) > GetResourceCount(strResourceCode, bAlwaysHomeWorld))
                return false; // Resource has to be affordable

            return true;
        }

        public ResourceCollection GetResourcesNeededToCompleteTransaction(ResourceCollection pTransaction, bool bAlwaysHomeWorld = false)
        {
            // Null means nothing is short, both under the debug option and when every entry is
            // covered. Unlike the checks above, pTransaction must not be null here.
            if (DebugOptions.Get.EverythingIsFree)
                return null;

            ResourceCollection pResourcesNeeded = null;
            foreach (string strResourceCode in pTransaction.GetResourceCodes())
            {
                long iCurrentResourceCountForResource = GetResourceCount(strResourceCode, bAlwaysHomeWorld);
                long iNeededResourceCountForResource = (-pTransaction.GetResourceCount(strResourceCode));

                if (iNeededResourceCountForResource > iCurrentResourceCountForResource)
                {
                    if (pResourcesNeeded == null)
                        pResourcesNeeded = new ResourceCollection();

                    // Records the shortfall as a positive count: a -50 gold cost with 30 held adds
                    // 20 gold to the result.
                    pResourcesNeeded.AddResourceCount(strResourceCode, iNeededResourceCountForResource - iCurrentResourceCountForResource);
                }
            }

            return pResourcesNeeded;
        }

        public void ApplyTransaction(ResourceCollection pTransaction, bool bAlwaysHomeWorld = false)
        {
            if (pTransaction == null)
                return;

            foreach (string strResourceCode in pTransaction.GetResourceCodes())
            {
                long iResourceCount = pTransaction.GetResourceCount(strResourceCode);

                // With EverythingIsFree set, zero and negative entries are skipped, so costs are
                // not charged while gains still arrive. Otherwise every entry goes through
                // AddResourceCount, zero entries included.
                if (iResourceCount > 0 || !DebugOptions.Get.EverythingIsFree)
                    AddResourceCount(strResourceCode, iResourceCount, bAlwaysHomeWorld);
            }
        }

        public void ApplyTransaction_WithConfirmationContext(ResourceCollection pTransaction, string strContext, ConfirmableTransactionType eType, bool bAlwaysHomeWorld = false)
        {
            if (pTransaction == null)
                return;

            // Only the immediate type touches counts now; the deferred type waits for
            // ConfirmTransaction or AttemptToConfirmAllUnconfirmedTransactions.
            if (eType == ConfirmableTransactionType.ApplyTransactionImmediately_ReverseIfUnableToConfirm)
                ApplyTransaction(pTransaction, bAlwaysHomeWorld);

            PersistentData.ConfirmableTransaction pConfirmableTransaction = new PersistentData.ConfirmableTransaction();
            pConfirmableTransaction.Transaction = pTransaction;
            pConfirmableTransaction.Type = eType;
            pConfirmableTransaction.AlwaysHomeWorld = bAlwaysHomeWorld;

            // The record goes into the current world's table, and bAlwaysHomeWorld only travels
            // with it for later application. The indexer replaces any pending entry for the same
            // context without applying or reversing it.
            GetPersistentData().m_dct_strContext_to_pUnconfirmedTransaction[strContext] = pConfirmableTransaction;
            GameSaver.Get.RequestSave(SaveGameContexts.Get.Resources);
        }

        public void ConfirmTransaction(string strContext)
        {
            PersistentData.ConfirmableTransaction pConfirmableTransaction;
            if (GetPersistentData().m_dct_strContext_to_pUnconfirmedTransaction.TryGetValue(strContext, out pConfirmableTransaction))
            {
                // An immediate transaction was applied when it was stored, so confirming only
                // needs to apply the deferred type.
                if (pConfirmableTransaction.Type == ConfirmableTransactionType.ApplyTransactionOnConfirmation_DiscardIfUnableToConfirm)
                    ApplyTransaction(pConfirmableTransaction.Transaction, pConfirmableTransaction.AlwaysHomeWorld);
            }

            // Removal and the save request happen even when the context was not pending, since
            // Remove on a missing key does nothing.
            GetPersistentData().m_dct_strContext_to_pUnconfirmedTransaction.Remove(strContext);
            GameSaver.Get.RequestSave(SaveGameContexts.Get.Resources);
        }

        public void InvalidateTransaction(string strContext)
        {
            PersistentData.ConfirmableTransaction pConfirmableTransaction;
            if (GetPersistentData().m_dct_strContext_to_pUnconfirmedTransaction.TryGetValue(strContext, out pConfirmableTransaction))
            {
                // Only the immediate type changed counts, so only it needs undoing: a stored -50
                // gold becomes +50 and is applied back. A deferred transaction is simply dropped.
                if (pConfirmableTransaction.Type == ConfirmableTransactionType.ApplyTransactionImmediately_ReverseIfUnableToConfirm)
                {
                    pConfirmableTransaction.Transaction.MultiplyResourceCountsByFactor(-1, RoundType.CloserToZero);
                    // The reversal honours AlwaysHomeWorld, as the original application did.
                    ApplyTransaction(pConfirmableTransaction.Transaction, pConfirmableTransaction.AlwaysHomeWorld);
                }
            }

            GetPersistentData().m_dct_strContext_to_pUnconfirmedTransaction.Remove(strContext);
            GameSaver.Get.RequestSave(SaveGameContexts.Get.Resources);
        }

        public bool HasResourceBeenSeen(string strResourceCode, bool bAlwaysHomeWorld = false)
        {
            return GetPersistentData(bAlwaysHomeWorld).m_set_strResourcesSeen.Contains(strResourceCode);
        }

        /// <summary>
        /// The foreign world's counts and seen set are cleared, so that a world whose restore
        /// carries no resources (a file world) holds none; pending transactions stay.
        /// </summary>
        public void Shutdown(bool bReturningToHomeWorld)
        {
            m_pData_ForeignWorld.m_pResourceCollection = new ResourceCollection();
            m_pData_ForeignWorld.m_set_strResourcesSeen.Clear();

            // Returning home clears the home copy's seen set as well, but its counts are kept.
            if (bReturningToHomeWorld)
            {
                m_pData_HomeWorld.m_set_strResourcesSeen.Clear();
            }
        }

        public virtual bool IsResourceCodeAnXPType(string strResourceCode)
        {
            // Exact, case-sensitive match; an override can treat more codes as XP, which routes
            // their changes to LevelManager.
            return strResourceCode == "xp";
        }

        public void AttemptToConfirmAllUnconfirmedTransactions()
        {
            Dictionary<string, PersistentData.ConfirmableTransaction> dct_strContext_to_pConfirmableTransaa = GetPersistentData().m_dct_strContext_to_pUnconfirmedTransaction;

            if (dct_strContext_to_pConfirmableTransaa.Count > 0)
            {
                foreach (KeyValuePair<string, PersistentData.ConfirmableTransaction> pKeyValuePair in dct_strContext_to_pConfirmableTransaa)
                {
                    // The base IsTransactionContextConfirmed returns false, so without an override
                    // every entry takes this branch: immediate ones are reversed and deferred ones
                    // are discarded.
                    if (!IsTransactionContextConfirmed(pKeyValuePair.Key, pKeyValuePair.Value.Transaction))
                    {
                        if (pKeyValuePair.Value.Type == ConfirmableTransactionType.ApplyTransactionImmediately_ReverseIfUnableToConfirm)
                        {
                            pKeyValuePair.Value.Transaction.MultiplyResourceCountsByFactor(-1, RoundType.CloserToZero); // Reverse
                            // Like InvalidateTransaction, the reversal honours
                            // AlwaysHomeWorld.
                            ApplyTransaction(pKeyValuePair.Value.Transaction, pKeyValuePair.Value.AlwaysHomeWorld);
                        }
                    }
                    else
                    {
                        // A confirmed immediate transaction was applied when it was stored, so
                        // only a deferred one is applied now.
                        if (pKeyValuePair.Value.Type == ConfirmableTransactionType.ApplyTransactionOnConfirmation_DiscardIfUnableToConfirm)
                        {
                            ApplyTransaction(pKeyValuePair.Value.Transaction, pKeyValuePair.Value.AlwaysHomeWorld);
                        }
                    }
                }

                // The table is cleared after the loop rather than entry by entry, because changing
                // a Dictionary during foreach throws. By this point every pending entry has been
                // settled one way or the other.
                dct_strContext_to_pConfirmableTransaa.Clear();

                GameSaver.Get.RequestSave(SaveGameContexts.Get.Resources);
            }
        }

		// Protected Methods

        protected virtual bool IsInHomeWorld()
        {
            // The base always reports home, so the foreign copy stays unused unless a subclass
            // overrides this.
            return true;  // True will be subclassed
        }

        protected virtual bool IsTransactionContextConfirmed(string strContext, ResourceCollection pTransaction)
        {
            return false; // False will be subclassed
        }

        // Private Methods

		private PersistentData GetPersistentData(bool bAlwaysHomeWorld = false)
		{
			// bAlwaysHomeWorld forces the home copy even while a foreign world is current.
			return (IsInHomeWorld() || bAlwaysHomeWorld) ? m_pData_HomeWorld : m_pData_ForeignWorld;
		}

		// Private Classes

        private class PersistentData
        {
			// Public Structs

            public struct ConfirmableTransaction
            {
                /// <summary>
                /// The world flag is kept so that a later application or reversal uses the same
                /// copy as the original call asked for.
                /// </summary>
                public ResourceCollection Transaction;
                public ConfirmableTransactionType Type;
                public bool AlwaysHomeWorld;
            }

			// Public Members

            public ResourceCollection m_pResourceCollection = new ResourceCollection();
            /// <summary>
            /// Entries are added by SetResourceCount, InitializeForNewGame and ReadFromRestoreCode;
            /// only Shutdown clears the set.
            /// </summary>
            public HashSet<string> m_set_strResourcesSeen = new HashSet<string>();

            /// <summary>
            /// Keyed by a caller-chosen context string, so there is at most one pending transaction
            /// per context.
            /// </summary>
            public Dictionary<string, ConfirmableTransaction> m_dct_strContext_to_pUnconfirmedTransaction = new Dictionary<string, ConfirmableTransaction>();
        }
    }
}
