/*
 * Role name input, which validation requires and caps at 256 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace belmerel.Models.Views
{
    public class RoleFormViewModel
    {
        [Required]
        [StringLength(256)]
        public string Name { get; set; } = null!;
    }
}
