namespace Belvotix.Mobile.Models
{
   /// <summary>
   /// Request body for paying an order from account credit; it carries the same fields as
   /// PayCachModel.
   /// </summary>
   public class PayCreditModel
    {
        /// <summary>
        /// Json Token
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// کد عضویت کاربر
        /// </summary>
        public long MemId { get; set; }
        /// <summary>
        /// آی پی کاربر
        /// </summary>
        public string IP { get; set; }
        /// <summary>
        /// کد آدرس مبدا
        /// </summary>
        /// <value>
        /// The source add identifier.
        /// </value>
        public int SrcAddId { get; set; }
        /// <summary>
        /// آدرس مبدا
        /// </summary>
        public string SrcAddress { get; set; }
        /// <summary>
        /// تاریخ انتخاب شده برای مبدا
        /// </summary>
        public string SrcDate { get; set; }
        /// <summary>
        /// زمان انتخاب شده برای مبدا
        /// </summary>
        public string SrcTime { get; set; }
        /// <summary>
        /// کد آدرس مقصد
        /// </summary>
        public int DstAddId { get; set; }
        /// <summary>
        /// آدرس مقصد
        /// </summary>
        public string DstAddress { get; set; }
        /// <summary>
        /// تاریخ انتخاب شده برای تحویل کالا در مقصد
        /// </summary>
        public string DstDate { get; set; }
        /// <summary>
        /// زمان انتخاب شده برای تحویل کالا در مقصد
        /// </summary>
        public string DstTime { get; set; }
        /// <summary>
        /// کد تخفیف دریافت شده از ورودی تخفیف
        /// </summary>
        public int Did { get; set; }
        /// <summary>
        /// نام دستگاهی که سفارش ارسال می شود
        /// </summary>
        public string OrderedDevice { get; set; }
    }
}
