using System.IO;

namespace Belvotix.Mobile.Models
{
   /// <summary>
   /// Upload of a member photo; the stream is held, not copied.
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
        public Stream Photo { get; set; }
    }
}
