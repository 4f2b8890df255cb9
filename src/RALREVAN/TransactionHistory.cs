/*
 * Keeps purchase history grouped by build version and then by an integer resource type. Each group
 * holds running totals plus up to the 100 most recent individual purchases. RecordTransaction
 * updates a group and requests a save. WriteData flattens the nested dictionaries into the
 * parallel key and value lists of TransactionHistoryData, and the data constructor rebuilds the
 * dictionaries by matching those lists index by index.
 */
using System.Collections.Generic;
using RALREVAN;

namespace RALREVAN
{
    public class TransactionHistory
    {
        public enum ResourceType
        {
            SoftCurrency,
            HardCurrency,
            MediumCurrency
        }

        #region Nested Private Class Declarations
        /// <summary>
        /// Holds one purchase; each group keeps only its latest MAX_HISTORY entries.
        /// </summary>
        private class Transaction_Individual
        {
            public int AmountPurchased;
            public int USDollarsSpent;
        }

        /// <summary>
        /// These totals cover every purchase recorded, so they keep counting after old individual
        /// entries are dropped.
        /// </summary>
        private class Transaction_Aggregate
        {
            public int TotalNumberOfPurchases;
            public int TotalAmountPurchased;
            public int TotalUSDollarsSpent;
        }

        private class TransactionHistory_Resource
        {
            /// <summary>
            /// The cap on IndividualTransactions for each group, enforced in RecordTransaction.
            /// </summary>
            public const int MAX_HISTORY = 100;

            public List<Transaction_Individual> IndividualTransactions = new List<Transaction_Individual>();
            public Transaction_Aggregate AggregateTransaction = new Transaction_Aggregate();
        }
        #endregion

        public TransactionHistory()
        {

        }

        /// <summary>
        /// Rebuilds the nested dictionaries from saved data. The Keys and Values lists are read as
        /// pairs by index, so they need equal length and matching order, as WriteData produces
        /// them. A repeated key makes Add throw ArgumentException.
        /// </summary>
        public TransactionHistory(int iMode, TransactionHistoryData pData)
        {
            int iNumVersions = pData.KeysBuildVersion.Count;
            for (int iVersionIndex = 0; iVersionIndex < iNumVersions; ++iVersionIndex)
            {
                TransactionHistoryData_PerBuildVersion pVersion = pData.ValuesBuildVersion[iVersionIndex];
                Dictionary<int, TransactionHistory_Resource> dct_iResourceType_to_pTransactions = new Dictionary<int, TransactionHistory_Resource>();

                int iNumResourceTypes = pVersion.KeysResourceTypes.Count;
                for (int iResourceTypeIndex = 0; iResourceTypeIndex < iNumResourceTypes; ++iResourceTypeIndex)
                {
                    TransactionHistoryData_PerResource pResource = pVersion.ValuesResourceTypes[iResourceTypeIndex];
                    TransactionHistory_Resource pTransactionData = new TransactionHistory_Resource();

                    pTransactionData.AggregateTransaction.TotalNumberOfPurchases = pResource.AggregateTransaction.TotalNumberOfPurchases;
                    pTransactionData.AggregateTransaction.TotalAmountPurchased = pResource.AggregateTransaction.TotalAmountPurchased;
                    pTransactionData.AggregateTransaction.TotalUSDollarsSpent = pResource.AggregateTransaction.TotalUSDollarsSpent;

                    // Saved individual entries are copied in their stored order, oldest first; the
                    // MAX_HISTORY cap is applied only when RecordTransaction adds an entry.
                    int iNumIndividualTransactions = pResource.IndividualTransactions.Count;
                    for (int iTransactionIndex = 0; iTransactionIndex < iNumIndividualTransactions; ++iTransactionIndex)
                    {
                        TransactionData_Individual pIndividualData = pResource.IndividualTransactions[iTransactionIndex];
                        Transaction_Individual pIndividualTransaction = new Transaction_Individual();

                        pIndividualTransaction.AmountPurchased = pIndividualData.AmountPurchased;
                        pIndividualTransaction.USDollarsSpent = pIndividualData.USDollarsSpent;

                        pTransactionData.IndividualTransactions.Add(pIndividualTransaction);
                    }

                    dct_iResourceType_to_pTransactions.Add(pVersion.KeysResourceTypes[iResourceTypeIndex], pTransactionData);
                }

                m_dct_strBuildVersion_to_iResourceType_to_pTransactionHistory.Add(pData.KeysBuildVersion[iVersionIndex], dct_iResourceType_to_pTransactions);
            }
        }

        public void RecordTransaction(string strBuildVersion, int iResourceType, int iAmountPurchased, int iUSDollarsSpent)
        {
            Dictionary<int, TransactionHistory_Resource> dct_iResourceType_to_pTransactions;
            // Gets this build's dictionary through TryGetValueOrInsertAndReturnNew, and the
            // objects it returns are updated in place.
            dct_iResourceType_to_pTransactions = Extensions_Containers.TryGetValueOrInsertAndReturnNew<string, Dictionary<int, TransactionHistory_Resource>>(m_dct_strBuildVersion_to_iResourceType_to_pTransactionHistory, strBuildVersion);

            TransactionHistory_Resource pTransactionData;
            pTransactionData = Extensions_Containers.TryGetValueOrInsertAndReturnNew<int, TransactionHistory_Resource>(dct_iResourceType_to_pTransactions, iResourceType);

            // The totals grow with every call even after the list is trimmed: on the 101st
            // purchase TotalNumberOfPurchases reaches 101 while the list is cut back to 100.
            pTransactionData.AggregateTransaction.TotalNumberOfPurchases++;
            pTransactionData.AggregateTransaction.TotalAmountPurchased += iAmountPurchased;
            pTransactionData.AggregateTransaction.TotalUSDollarsSpent += iUSDollarsSpent;

            Transaction_Individual pTransaction = new Transaction_Individual();
            pTransaction.AmountPurchased = iAmountPurchased;
            pTransaction.USDollarsSpent = iUSDollarsSpent;

            pTransactionData.IndividualTransactions.Add(pTransaction);
            if (pTransactionData.IndividualTransactions.Count > TransactionHistory_Resource.MAX_HISTORY)
            {
                // Index 0 holds the oldest entry because new entries are appended, so only the
                // newest 100 remain.
                pTransactionData.IndividualTransactions.RemoveAt(0);
            }

            // Every recorded purchase asks for a save of the transactions context.
            RequestSave();
        }

        public TransactionHistoryData WriteData(int iMode)
        {
            TransactionHistoryData pTransactionData = new TransactionHistoryData();

            // Each key is appended together with its value, so index i in KeysBuildVersion matches
            // index i in ValuesBuildVersion, which the data constructor relies on. The order
            // follows dictionary enumeration.
            foreach (var kvpBuildVersion in m_dct_strBuildVersion_to_iResourceType_to_pTransactionHistory)
            {
                pTransactionData.KeysBuildVersion.Add(kvpBuildVersion.Key);

                TransactionHistoryData_PerBuildVersion pBuildVersionData = new TransactionHistoryData_PerBuildVersion();
                foreach (var kvpResourceType in kvpBuildVersion.Value)
                {
                    pBuildVersionData.KeysResourceTypes.Add(kvpResourceType.Key);

                    TransactionHistoryData_PerResource pResourceTypeData = new TransactionHistoryData_PerResource();
                    pResourceTypeData.AggregateTransaction = new TransactionData_Aggregate();
                    pResourceTypeData.AggregateTransaction.TotalNumberOfPurchases = kvpResourceType.Value.AggregateTransaction.TotalNumberOfPurchases;
                    pResourceTypeData.AggregateTransaction.TotalAmountPurchased = kvpResourceType.Value.AggregateTransaction.TotalAmountPurchased;
                    pResourceTypeData.AggregateTransaction.TotalUSDollarsSpent = kvpResourceType.Value.AggregateTransaction.TotalUSDollarsSpent;

                    // Individual entries are copied in list order, oldest first.
                    foreach (Transaction_Individual pTransaction in kvpResourceType.Value.IndividualTransactions)
                    {
                        TransactionData_Individual pIndividualTransaction = new TransactionData_Individual();
                        pIndividualTransaction.AmountPurchased = pTransaction.AmountPurchased;
                        pIndividualTransaction.USDollarsSpent = pTransaction.USDollarsSpent;
                        pResourceTypeData.IndividualTransactions.Add(pIndividualTransaction);
                    }

                    pBuildVersionData.ValuesResourceTypes.Add(pResourceTypeData);
                }

                pTransactionData.ValuesBuildVersion.Add(pBuildVersionData);
            }

            return pTransactionData;
        }

        private void RequestSave()
        {
            GameSaver.Get.RequestSave(SaveGameContexts.Get.Transactions);
        }

        /// <summary>
        /// Maps each build version to its resource types, and each resource type to that group's
        /// history.
        /// </summary>
        Dictionary<string, Dictionary<int, TransactionHistory_Resource>> m_dct_strBuildVersion_to_iResourceType_to_pTransactionHistory = new Dictionary<string, Dictionary<int, TransactionHistory_Resource>>();
    }
}
