namespace Belvotix.Mobile.Models
{
    /// <summary>
    /// Request body for registering, activating, logging in and resetting a password.
    /// </summary>
    public class UserModel
    {
        public string Token { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public long Mobile { get; set; }
        public string Password { get; set; }
        public string RegisteredDevice { get; set; }
        public string Code { get; set; }
    }
}
