// Billing stand-in for the Facebook SDK's canvas payment: no payment can be made here, so every
// request is answered unpaid, with the request echoed back in the result.
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface IPayResult : IResult
    {
    }

    public static class FB
    {
        public static class Canvas
        {
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null,
                string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                string raw = $"{{\"product\":\"{product}\",\"action\":\"{action}\",\"quantity\":{quantity},\"error\":\"unpaid\"}}";
                callback?.Invoke(new PayResult { Error = "unpaid", Cancelled = true, RawResult = raw });
            }
        }

        class PayResult : IPayResult
        {
            public string Error { get; set; }
            public bool Cancelled { get; set; }
            public string RawResult { get; set; }
        }
    }
}
