/*
 * Pairs a zone id with its title and a disabled flag.
 */
namespace Belvotix.Mobile.Models
{
    public class ViewZonesModel
    {
        public int Id { get; set; }
        public string ZoneTitle { get; set; }
        public bool IsDisable { get; set; }
    }
}
