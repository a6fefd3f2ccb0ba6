namespace Belvotix.Mobile.Models
{
  /// <summary>
  /// Request body that marks the member's notifications as read.
  /// </summary>
  public  class NotifyReadModel
    {
        /// <summary>
        /// Json Token
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// کد عضویت کاربر
        /// </summary>
        public long MemId { get; set; }
    }
}
