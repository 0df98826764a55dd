// A plain stand-in for the app store's billing service (namespace AppStore). It answers every
// purchase as not paid. Only a test's own call to MarkPaid makes every later purchase of that
// product go through; what was bought stays owned for the rest of the process, as a store account
// would keep it.
using System;
using System.Collections.Generic;

namespace AppStore
{
    public static class Store
    {
        static readonly HashSet<string> s_Paid = new HashSet<string>();
        static readonly HashSet<string> s_Owned = new HashSet<string>();

        /// <summary>Answers through onResult: true only for a product a test marked paid.</summary>
        public static void Purchase(string productId, Action<bool> onResult)
        {
            bool paid = s_Paid.Contains(productId);
            if (paid) s_Owned.Add(productId);
            onResult(paid);
        }

        /// <summary>True once the product was bought.</summary>
        public static bool IsOwned(string productId) => s_Owned.Contains(productId);

        /// <summary>For tests only: every later purchase of this product is paid.</summary>
        public static void MarkPaid(string productId) => s_Paid.Add(productId);

        /// <summary>For tests only: a new store account, with nothing paid or owned.</summary>
        public static void Reset() { s_Paid.Clear(); s_Owned.Clear(); }
    }
}
