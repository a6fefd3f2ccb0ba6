/*
 * Holds one saved address with zone id, title, text and a disabled flag; Lat and Lng are strings,
 * not numbers.
 */
namespace Belvotix.Mobile.Models
{
    public class AddressModel
    {
        public int LId { get; set; }
        public int ZoneId { get; set; }
        public string Title { get; set; }
        public string Address { get; set; }
        public bool IsDisable { get; set; }
        public string Lat { get; set; }
        public string Lng { get; set; }
        public string ServiceType { get; set; }
    }
}
