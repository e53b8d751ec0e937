/*
 * Page models for the FAQ item and popup lists. Each holds the page number, the page count and
 * that page's rows, which start empty.
 */
namespace belmerel.Models
{
    /// <summary>A page of FAQ items of one category (0: all).</summary>
    public class PageFaqItem
    {
        public int page { get; set; }
        public int total_page { get; set; }
        public int categoryID { get; set; }
        public List<Page.Faq.FaqItem> rows { get; set; } = new();
    }

    public class PagePopup
    {
        public int page { get; set; }
        public int total_page { get; set; }
        public List<Page.Popup> rows { get; set; } = new();
    }
}
