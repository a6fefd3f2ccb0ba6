namespace Belvotix.Mobile.Models
{
    /// <summary>
    /// The member's profile as it is read and sent back.
    /// </summary>
    public class ProfileModel
    {
        public string Token { get; set; }
        public long MemId { get; set; }
        public bool IsMale { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Email { get; set; }
        public string BirthDate { get; set; }
        public string Photo { get; set; }
        public string Mobile { get; set; }
    }
}
