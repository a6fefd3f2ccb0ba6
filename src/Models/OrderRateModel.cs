namespace Belvotix.Mobile.Models
{
   /// <summary>
   /// Request body for rating a finished order.
   /// </summary>
   public class OrderRateModel
    {
        /// <summary>
        /// Json Token
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// کد سفارش
        /// </summary>
        public long OrderId { get; set; }
        /// <summary>
        /// Rating value for the order, sent with an optional text in RateDesc.
        /// </summary>
        public int OrderRate { get; set; }
        public string RateDesc { get; set; }
    }
}
