using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Xamarin.Forms;

namespace Valdelor.Etailer.Helpers
{
    /// <summary>
    /// Singleton that caches the category tree in memory, one list per parent id (0 is the root).
    /// </summary>
    public sealed class CategoryHelper
    {
        private static CategoryHelper instance = null;
        private Dictionary<int, List<CategoryModel>> AllCategories = new Dictionary<int, List<CategoryModel>>();
        public int SelectedParentCategoryId { get; set; }
        public bool FirstLoad { get; set; } = true;
        private CategoryHelper()
        {
        }

        public static CategoryHelper GetInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CategoryHelper();
                }
                return instance;
            }
        }

        internal async Task<List<CategoryModel>> GetMainCategories(Page page)
        {
            if (FirstLoad)
            {
                AllCategories.Remove(0);
            }
            var response = await LoadAsync(0);
            if (response.IsSucceed)
            {
                FirstLoad = false;
            }
            else if (page != null && response.ShowError)
            {
                await page.DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
            }
            return AllCategories.TryGetValue(0, out var list) ? list : new List<CategoryModel>();
        }

        /// <summary>
        /// Children of the category: empty for a leaf, null when the server could not be asked.
        /// </summary>
        internal async Task<List<CategoryModel>> GetSubCategories(int parentId)
        {
            await LoadAsync(parentId);
            return AllCategories.TryGetValue(parentId, out var list) ? list : null;
        }

        /// <summary>
        /// The categories under parentId, i.e. the selected category and its siblings.
        /// </summary>
        internal Task<List<CategoryModel>> GetParentCategories(int parentId)
        {
            return GetSubCategories(parentId);
        }

        /// <summary>
        /// Ids of every leaf below the category; a child whose children could not be loaded counts
        /// as a leaf.
        /// </summary>
        internal async Task<List<int>> GetChildlessCategoryIds(int categoryId)
        {
            var ids = new List<int>();
            var children = await GetSubCategories(categoryId);
            if (children == null || children.Count == 0)
            {
                ids.Add(categoryId);
                return ids;
            }
            foreach (var child in children)
            {
                ids.AddRange(await GetChildlessCategoryIds(child.Id));
            }
            return ids;
        }

        /// <summary>
        /// Looks in the cache first, then walks the tree from the root level by level; null when
        /// no category has the id.
        /// </summary>
        internal async Task<CategoryModel> GetCategoryById(int categoryId)
        {
            var category = AllCategories.Values.SelectMany(c => c).FirstOrDefault(c => c.Id == categoryId);
            var parents = new Queue<int>(new[] { 0 });
            while (category == null && parents.Count > 0)
            {
                var children = await GetSubCategories(parents.Dequeue());
                if (children == null)
                    continue;
                category = children.FirstOrDefault(c => c.Id == categoryId);
                children.ForEach(c => parents.Enqueue(c.Id));
            }
            return category;
        }

        internal void CleanAllCategories()
        {
            // The next read fetches from the server again.
            AllCategories = new Dictionary<int, List<CategoryModel>>();
        }

        private async Task<TaskResponse> LoadAsync(int parentId)
        {
            if (AllCategories.ContainsKey(parentId))
                return new TaskResponse(true, AllCategories[parentId]);
            var response = await WebApiService.GetCategoriesById(parentId);
            if (response.IsSucceed)
            {
                AllCategories[parentId] = (response.Data as CategoriesResponseModel)?.Categories ?? new List<CategoryModel>();
            }
            return response;
        }
    }
}
