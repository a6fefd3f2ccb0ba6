namespace Belvotix.Mobile.Models
{
   /// <summary>
   /// Request body that stores the member's chosen province and city.
   /// </summary>
   public class SetCityModel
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
        /// کد استاستان
        /// </summary>
        public int ProvinceId { get; set; }
        /// <summary>
        /// کد شهر
        /// </summary>
        public int CityId { get; set; }
    }
}
