/*
 * Response carrying the category list, plus the inherited status block.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models.Response
{
    public class CategoriesResponseModel : BaseResponInfoModel
    {
        public List<CategoryModel> Categories { get; set; }
    }
}
