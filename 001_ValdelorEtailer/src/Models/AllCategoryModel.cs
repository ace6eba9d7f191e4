/*
 * A recursive category tree node that holds one category and its child nodes of the same type, to
 * any depth.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models
{
    public class AllCategoryModel
    {
        public CategoryModel CategoryModel { get; set; }
        public List<AllCategoryModel> SubCategories { get; set; }
    }
}
