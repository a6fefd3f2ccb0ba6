namespace Belvotix.Mobile.Models
{
    /// <summary>
    /// Request body for saving or deleting one of the member's addresses.
    /// </summary>
    public class FavAddressModel
    {
        public string Token { get; set; }
        public long MemId { get; set; }
        public int LocId { get; set; }
        public float Lat { get; set; }
        public float Lng { get; set; }
        public int ZoneId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Address { get; set; }
        public string TelNO { get; set; }
    }
}
