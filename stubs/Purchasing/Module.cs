// Stand-in for Unity IAP's purchasing module: the store answers every purchase unpaid unless a test switches it to paid.
namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : Extension.IPurchasingModule
    {
        internal static bool paid;

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }

        // For tests only: makes later purchases paid (true) or declined (false).
        public static void SetPaidForTests(bool isPaid)
        {
            paid = isPaid;
        }
    }
}
