/*
 * Pairs a numeric city id with its title.
 */
namespace Belvotix.Mobile.Models
{
   public class CityModel
    {
        public int CityId { get; set; }
        public string CityTitle { get; set; }
    }
}
