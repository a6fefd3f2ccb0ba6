/*
 * Wraps a single credit value held as a string, not a number.
 */
namespace Belvotix.Mobile.Models
{
   public class CreditModel
    {
        public string Credit { get; set; }
    }
}
