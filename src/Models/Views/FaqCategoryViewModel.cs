/*
 * Wraps the list of FAQ categories a view renders.
 */
using belmerel.Models.Page.Faq;

namespace belmerel.Models.Views
{
    public class FaqCategoryViewModel
    {
        public List<FaqCategory> FaqCategories {  get; set; }
    }
}
