namespace Belvotix.Mobile.Models
{
   /// <summary>
   /// Upload of a member photo; the picture's bytes go in the JSON body as base64.
   /// </summary>
   public class ProfilePhotoModel
    {
        /// <summary>
        /// Json Token
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// کد عضویت کاربر
        /// </summary>
        public long MemId { get; set; }
        public byte[] Photo { get; set; }
    }
}
