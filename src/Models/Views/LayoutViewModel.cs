using belmerel.Constants;

namespace belmerel.Models.Views
{
    public class LayoutViewModel
    {
        public AppConfig AppConfig { get; set; }
        /// <summary>
        /// Menu comes from belmerel.Constants, not from Models.
        /// </summary>
        public List<Menu> Menus { get; set; }
    }
}
