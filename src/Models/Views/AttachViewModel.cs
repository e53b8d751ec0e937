/*
 * Carries one user's identity and role checkboxes for a form. Each CheckBoxViewModel pairs a shown
 * value with whether it is selected.
 */
using belmerel.Models.Page;

namespace belmerel.Models.Views
{
    public class AttachViewModel
    {
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public List<CheckBoxViewModel>? Roles { get; set; }
        public List<string>? Permissions { get; set; }
    }

    public class CheckBoxViewModel
    {
        public string DisplayValue { get; set; }
        public bool IsSelected { get; set; }
    }
}
