using System;

namespace Belvotix.Mobile.Models
{
    /// <summary>
    /// Request body for changing one cart item; Type chooses the kind of change.
    /// </summary>
    public class UpdateCartModel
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
        /// کد سفارش
        /// </summary>
        public int ItemId { get; set; }
        /// <summary>
        /// نوع بروز رسانی
        /// </summary>
        public string Type { get; set; }
    }
}
