namespace Belvotix.Mobile.Models
{
    /// <summary>
    /// One service of a product; SId is its slot (0 to 24) and DisabledServices lists the SIds
    /// that cannot go with it, as ",1,3,".
    /// </summary>
    public class ServicesModel
    {
        public int Id { get; set; }
        public int SId { get; set; }
        public string Title { get; set; }
        public string Price { get; set; }
        public string DisabledServices { get; set; }
    }
}
