using belmerel.Models.User;

namespace belmerel.Models.Interfaces
{
    /// <summary>Identity's user; an API member's user has the member's ID as its Id.</summary>
    public class IUser : ApplicationUser
    {
        public string? Name { get; set; }
        public DateTime? LastLoginDate { get; set; }
        public int LoginCount { get; set; }
        public DateTime? UpdatedAt { get; set; }
    }
}
