// Stand-in for the app store's billing that Unity IAP (UnityEngine.Purchasing) reaches: there is
// no store and no payment here. Every purchase answers, a frame later, that it was not paid.
using System;

namespace UnityEngine.Purchasing
{
    public static class StoreBilling
    {
        private static int s_paidPurchases;

        /// <summary>
        /// Asks the store to sell the product; done gets whether it was paid: false, unless a test
        /// has called PayNextPurchase. The answer comes after this frame, as a store's comes later.
        /// </summary>
        public static void Purchase(string productId, Action<bool> done)
        {
            int frame = Time.frameCount;
            bool paid = s_paidPurchases > 0;
            s_paidPurchases -= paid ? 1 : 0;
            Action answer = null;
            answer = () =>
            {
                if (Time.frameCount == frame)
                {
                    return;
                }
                Engine.FrameEnded -= answer;
                Console.WriteLine("Store: " + productId + (paid ? " paid" : " not paid"));
                done(paid);
            };
            Engine.FrameEnded += answer;
        }

        /// <summary>
        /// For tests only: the next purchase is paid. No start, setting or key of the game calls it.
        /// </summary>
        public static void PayNextPurchase()
        {
            s_paidPurchases++;
        }
    }
}
