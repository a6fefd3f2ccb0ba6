/*
 * Wraps a single message text.
 */
namespace Belvotix.Mobile.Models
{
  public  class MessageModel
    {
        public string Message { get; set; }
    }
}
