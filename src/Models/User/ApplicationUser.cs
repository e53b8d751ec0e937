/*
 * Identity user plus an optional FullName, capped at 256 characters.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Identity;

namespace belmerel.Models.User
{
    public class ApplicationUser : IdentityUser
    {
        [MaxLength(256)]
        public string? FullName { get; set; }

    }
}
