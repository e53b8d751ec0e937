/*
 * Form data for one role: its ID, name, claim checkboxes and permission strings.
 */
namespace belmerel.Models.Views
{
    public class PermissionsFormViewModel
    {
        public string? RoleID { get; set; }

        public string? RoleName { get; set; }

        public List<CheckBoxViewModel>? RoleClaims { get; set; }
        public List<string>? Permissions { get; set; }
    }
}
