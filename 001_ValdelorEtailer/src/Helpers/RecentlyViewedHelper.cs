/*
 * Keeps the recently viewed products as one JSON array stored in string preferences under
 * Constants.keyRecentlyViewed, and all access goes through a single shared instance. Every change
 * reads the whole list, edits it in memory and writes the whole list back, serialized. Reading
 * with the default ClearOutdated set to true first removes entries whose LastSeenDate is more than
 * an hour old. The methods that change the list are async void, so callers cannot await the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using Xamarin.Forms;

namespace Valdelor.Etailer.Helpers
{
    public sealed class RecentlyViewedHelper
    {
        private static RecentlyViewedHelper instance = null;
        private RecentlyViewedHelper()
        {
        }
        /// <summary>
        /// The constructor is private, so this lazily created instance is the only one.
        /// </summary>
        public static RecentlyViewedHelper GetInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RecentlyViewedHelper();
                }
                return instance;
            }
        }
        /// <summary>
        /// Returns an empty list when nothing is stored, when the JSON deserializes to null, or
        /// when any exception is thrown, because the catch block swallows it.
        /// </summary>
        internal List<ProductModel> GetAllRecentlyViewedProducts(bool ClearOutdated = true)
        {
            List<ProductModel> AllProducts = new List<ProductModel>();
            try
            {
                if (ClearOutdated)
                {
                    clearOutdatedProducts();
                }
                var result = Utils.GetStringPreferences(Constants.keyRecentlyViewed);
                if (!string.IsNullOrEmpty(result))
                {
                    var model = JsonConvert.DeserializeObject<List<ProductModel>>(result.ToString());
                    if (model != null)
                    {
                        AllProducts = model;
                    }
                }
            }
            catch (Exception exp)
            {

            }
            return AllProducts;
        }
        /// <summary>
        /// Works on its own deserialized copy and calls RemoveFromRecentlyViewed once for each
        /// stale item, and each of those calls reads and rewrites the full stored list again.
        /// </summary>
        private void clearOutdatedProducts()
        {
            var result = Utils.GetStringPreferences(Constants.keyRecentlyViewed);
            if (!string.IsNullOrEmpty(result))
            {
                var model = JsonConvert.DeserializeObject<List<ProductModel>>(result.ToString());
                if (model != null)
                {
                    foreach (var item in model)
                    {
                        if (!LastSeenInLastOneHour(item.LastSeenDate))
                        {
                            RemoveFromRecentlyViewed(item);
                        }
                    }
                }
            }
        }
        internal async void AddToRecentlyViewed(ProductModel product)
        {
            // Passes false so that adding does not prune stale entries first.
            List<ProductModel> AllProducts = GetAllRecentlyViewedProducts(false);
            // Setting the time to now restarts this product's one-hour window.
            product.LastSeenDate = DateTime.Now;
            if (AllProducts.Count != 0)
            {
                // Removing the earlier entry with the same Id keeps each product in the list only
                // once, with the newest view at index 0.
                var item = AllProducts.FirstOrDefault(i => i.Id == product.Id);
                if (item != null)
                {
                    AllProducts.Remove(item);
                }
                AllProducts.Insert(0, product);
                await Utils.SaveStringPreferences(Constants.keyRecentlyViewed, JsonConvert.SerializeObject(AllProducts));
            }
            else
            {
                AllProducts.Insert(0, product);
                await Utils.SaveStringPreferences(Constants.keyRecentlyViewed, JsonConvert.SerializeObject(AllProducts));
            }
        }
        /// <summary>
        /// Does nothing when the stored list is empty. If the product is not in the list, the
        /// unchanged list is still written back.
        /// </summary>
        internal async void RemoveFromRecentlyViewed(ProductModel product)
        {
            List<ProductModel> AllProducts = GetAllRecentlyViewedProducts(false);
            if (AllProducts.Count != 0)
            {
                var item = AllProducts.FirstOrDefault(i => i.Id == product.Id);
                if (item != null)
                {
                    AllProducts.Remove(item);
                }
                await Utils.SaveStringPreferences(Constants.keyRecentlyViewed, JsonConvert.SerializeObject(AllProducts));
            }
        }
        /// <summary>
        /// Stores a serialized empty list instead of removing the key, so later reads get an empty
        /// list.
        /// </summary>
        internal async void ClearTheRecentlyViewed()
        {
            List<ProductModel> AllProducts = new List<ProductModel>();
            await Utils.SaveStringPreferences(Constants.keyRecentlyViewed, JsonConvert.SerializeObject(AllProducts));
        }
        /// <summary>
        /// An id of -1 means every stored product is updated. Any other id updates only the
        /// matching product, and the list is rewritten even when no product matches. Nothing is
        /// saved when the stored list is empty.
        /// </summary>
        internal async void ShoppingCartUpdated(int id = -1)
        {
            var Products = GetAllRecentlyViewedProducts(false);
            if (Products != null && Products.Count > 0)
            {
                if (id != -1)
                {
                    var item = Products.FirstOrDefault(i => i.Id == id);
                    if (item != null)
                    {
                        item.ShoppingCartUpdated();
                    }
                }
                else
                {
                    foreach (var item in Products)
                    {
                        item.ShoppingCartUpdated();
                    }
                }
                await Utils.SaveStringPreferences(Constants.keyRecentlyViewed, JsonConvert.SerializeObject(Products));
            }
        }
        /// <summary>
        /// Adds 60 minutes to LastSeenDate and compares the result with the local time now. For a
        /// product seen at 10:00, a check at 10:59 or at exactly 11:00 returns true, and a check at
        /// 11:01 returns false.
        /// </summary>
        public bool LastSeenInLastOneHour(DateTime LastSeenDate)
        {
            var span = LastSeenDate.AddMinutes(Convert.ToInt32(60));
            var date2 = DateTime.Now;
            var result = DateTime.Compare(span, date2);
            if (result < 0)
            {
                // span is earlier than date2
                return false;
            }
            return true;
        }
    }
}
