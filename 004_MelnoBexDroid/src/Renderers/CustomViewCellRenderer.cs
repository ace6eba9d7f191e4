/*
 * Highlights a selected CustomViewCell with its SelectedItemBackgroundColor and restores the
 * original background when the cell is deselected. GetCellCore stores the native view and its
 * background when the cell is built and resets the flag. Each IsSelected change then flips that
 * local flag instead of reading the cell's value, so the colour alternates with every change
 * notification.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Valdelor.Etailer.CustomControl;
using MelnoBex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(CustomViewCell), typeof(CustomViewCellRenderer))]
namespace MelnoBex.Droid.Renderers
{
	public class CustomViewCellRenderer : ViewCellRenderer
	{
		View _cellCore;
		Drawable _unselectedBackground;
		bool _selected;

		protected override View GetCellCore(Cell item,
											View convertView,
											ViewGroup parent,
											Context context)
		{
			_cellCore = base.GetCellCore(item, convertView, parent, context);
			_selected = false;
			// Saved so that deselection puts back the original drawable rather than a flat colour.
			_unselectedBackground = _cellCore.Background;
			return _cellCore;
		}

		protected override void OnCellPropertyChanged(object sender,
													  PropertyChangedEventArgs args)
		{
			base.OnCellPropertyChanged(sender, args);

			if(args.PropertyName == "IsSelected")
			{
				_selected = !_selected;

				if(_selected)
				{
					CustomViewCell cell = sender as CustomViewCell;


					// The sender is cast to CustomViewCell, and ToAndroid converts its Forms
					// colour to a native one.
					_cellCore.SetBackgroundColor(cell.SelectedItemBackgroundColor.ToAndroid());
					
				}
				else
				{
					_cellCore.SetBackground(_unselectedBackground);
					
				}
			}
		}
	}
}
