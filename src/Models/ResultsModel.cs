/*
 * Gathers response fields: status, message and code, member city, id and names, a photo, a cart
 * count, an order id, a location id and a token. Cityid and Memid are strings here, while request
 * models carry MemId as a long.
 */
namespace Belvotix.Mobile.Models
{
    public class ResultsModel
    {
        public string status { get; set; }
        public string Message { get; set; }
        public string code { get; set; }
        public string Cityid { get; set; }
        public string Memid { get; set; }
        public string Fname { get; set; }
        public string Lname { get; set; }
        public string Photo { get; set; }
        public int CartCount { get; set; }
        public string OrderId { get; set; }
        public int LocId { get; set; }
        public string Token { get; set; }
    }
}
