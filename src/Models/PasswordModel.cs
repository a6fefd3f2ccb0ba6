namespace Belvotix.Mobile.Models
{
    /// <summary>
    /// Request body for changing the password from the profile.
    /// </summary>
    public class PasswordModel
    {
        public string Token { get; set; }
        public long MemId { get; set; }
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        public string ConfirmPassword { get; set; }
    }
}
