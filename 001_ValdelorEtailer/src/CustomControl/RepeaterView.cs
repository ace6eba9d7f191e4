/*
 * A vertical stack that builds one child view per item of a bound collection from a data template.
 * Setting ItemsSource runs ItemsChanged, which clears all children and asks ViewFor for one view
 * per item. ItemTemplate must be set before ItemsSource, because changing only the template
 * rebuilds nothing. Edits inside the same collection are not picked up either; only a new
 * collection rebuilds the children.
 */
using System.Collections;
using Xamarin.Forms;

namespace Valdelor.Etailer.CustomControl
{
    public class RepeaterView : StackLayout
    {
        public RepeaterView()
        {
            // Children sit flush against each other.
            Spacing = 0;
        }

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView), null);

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(ICollection), typeof(RepeaterView), null, propertyChanged: ItemsChanged);

        public ICollection ItemsSource
        {
            get { return (ICollection)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        protected virtual View ViewFor(object item)
        {

            View view = null;
            if (ItemTemplate != null)
            {
                var content = ItemTemplate.CreateContent();
                // A template may produce a bare View or a ViewCell; for a cell, its inner View is
                // used. Without a template the result is null and the item is skipped.
                view = content is View ? content as View : (content as ViewCell).View;
                view.BindingContext = item;
            }
            return view;
        }

        private static void ItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var repeater = bindable as RepeaterView;
            if (repeater == null)
            {
                return;
            };
            repeater.Children.Clear();
            var collection = newValue as ICollection;
            // A null source leaves the repeater empty after the clear.
            if (collection == null)
            {
                return;
            }

            foreach (var item in collection)
            {
                var view = repeater.ViewFor(item);
                if (view != null)
                {
                    repeater.Children.Add(view);
                }
            }
        }
    }
}
