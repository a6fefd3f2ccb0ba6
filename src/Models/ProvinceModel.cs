/*
 * Pairs a numeric province id with its title.
 */
namespace Belvotix.Mobile.Models
{
   public class ProvinceModel
    {
        public int ProvinceId { get; set; }
        public string ProvinceTitle { get; set; }
    }
}
