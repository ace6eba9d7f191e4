/*
 * A named shopping list with its product count as a number and as text, the product entries, and
 * untyped CustomProperties.
 */
using System;
using System.Collections.Generic;

namespace Valdelor.Etailer.Models
{
	public class ShoppingListModel
	{
		public int Id { get; set; }
		public string Description { get; set; }
		public int ProductCount { get; set; }
		public string FormattedProductCount { get; set; }
		public List<ShoppingListDetailModel> Products { get; set; }
		/// <summary>
		/// Typed as object, so the reply can put any shape here.
		/// </summary>
		public Object CustomProperties { get; set; }

	}
}
