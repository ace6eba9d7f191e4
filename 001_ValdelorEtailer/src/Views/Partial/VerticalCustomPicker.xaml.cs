using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Threading.Tasks;
using Valdelor.Etailer.Converters;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using static Valdelor.Etailer.Services.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerticalCustomPicker : Grid
    {
        private VerticalCustomPickerType _verticalCustomPickerType;

        public enum VerticalCustomPickerType
        {
            DefaultVerticalPicker = 0,
            DateTimeVerticalPicker,
        }

        public VerticalCustomPicker()
        {
            // PickerConverter is registered app-wide by the first instance and reused by every
            // later one. A style set on it afterwards affects all pickers, and a new instance
            // never resets it to Vertical.
            if (!Application.Current.Resources.ContainsKey("PickerConverter"))
            {
                var dataEntryConverter = new CustomEntryConverter()
                {
                    TypeEnumValue = EntryTypeEnum.Vertical
                };
                Application.Current.Resources.Add("PickerConverter", dataEntryConverter);
            }

            // Must run after the converter is registered, because the XAML looks up
            // PickerConverter as a StaticResource while loading.
            InitializeComponent();

            // The XAML bindings (Title, ItemsSource, SelectedItem, the visibility flags) resolve
            // against this control's own bindable properties. The converter bindings have no path,
            // so they receive the control itself.
            BindingContext = this;
        }

        /// <summary>
        /// Gets or sets the color of the border.
        /// </summary>
        /// <value>
        /// The color of the border.
        /// </value>
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set
            {
                SetValue(BorderColorProperty, value);
                OnPropertyChanged(nameof(BorderColor));
            }
        }

        /// <summary>
        /// The border color property
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color),
                typeof(VerticalCustomPicker), null, BindingMode.TwoWay);

        /// <summary>
        /// Occurs when [date selected event].
        /// </summary>
        public event EventHandler DateSelectedEvent;

        /// <summary>
        /// Gets or sets a value indicating whether [entry picker view border visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [entry picker view border visible]; otherwise, <c>false</c>.
        /// </value>
        public bool EntryPickerViewBorderVisible
        {
            get { return (bool)GetValue(EntryPickerViewBorderVisibleProperty); }
            set
            {
                SetValue(EntryPickerViewBorderVisibleProperty, value);
                OnPropertyChanged(nameof(EntryPickerViewBorderVisibleProperty));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [date time picker view border visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [date time picker view border visible]; otherwise, <c>false</c>.
        /// </value>
        public bool DateTimePickerViewBorderVisible
        {
            get { return (bool)GetValue(DateTimePickerViewBorderVisibleProperty); }
            set
            {
                SetValue(DateTimePickerViewBorderVisibleProperty, value);
                OnPropertyChanged(nameof(DateTimePickerViewBorderVisibleProperty));
            }
        }

        /// <summary>
        /// The entry picker view border visible property
        /// </summary>
        public static readonly BindableProperty EntryPickerViewBorderVisibleProperty =
            BindableProperty.Create(nameof(EntryPickerViewBorderVisible), typeof(bool),
                typeof(VerticalCustomPicker), null, BindingMode.TwoWay);

        /// <summary>
        /// The date time picker view border visible property
        /// </summary>
        public static readonly BindableProperty DateTimePickerViewBorderVisibleProperty =
            BindableProperty.Create(nameof(DateTimePickerViewBorderVisible), typeof(bool),
                typeof(VerticalCustomPicker), null, BindingMode.TwoWay);

        /// <summary>
        /// Gets or sets the type of the vertical custom picker.
        /// </summary>
        /// <value>
        /// The type of the vertical custom picker.
        /// </value>
        public VerticalCustomPickerType PickerType
        {
            get { return _verticalCustomPickerType; }
            set
            {
                // The frame of the other kind is removed from the layout, not just hidden, and
                // nothing here adds it back. Once a type is set, switching to the other type
                // leaves both frames gone from that layout.
                switch (value)
                {
                    case VerticalCustomPickerType.DefaultVerticalPicker:
                        PickerHouse.Children.Remove(DateTimePickerViewBorder);
                        EntryPickerViewBorderVisible = true;
                        break;
                    case VerticalCustomPickerType.DateTimeVerticalPicker:
                        PickerHouse.Children.Remove(EntryPickerViewBorder);
                        DateTimePickerViewBorderVisible = true;
                        break;
                    default:
                        break;
                }
                // The outlined layout keeps its own copies of the frames, so the same removal is
                // repeated there. The visibility flags are shared by both layouts and are only
                // ever set to true.
                switch (value)
                {
                    case VerticalCustomPickerType.DefaultVerticalPicker:
                        PickerHouseO.Children.Remove(DateTimePickerViewBorderO);
                        EntryPickerViewBorderVisible = true;
                        break;
                    case VerticalCustomPickerType.DateTimeVerticalPicker:
                        PickerHouseO.Children.Remove(EntryPickerViewBorderO);
                        DateTimePickerViewBorderVisible = true;
                        break;
                    default:
                        break;
                }
                _verticalCustomPickerType = value;
            }
        }

        /// <summary>
        /// Gets the nullable selected date.
        /// </summary>
        /// <value>
        /// The nullable selected date.
        /// </value>
        public DateTime? SelectedDate
        {
            get
            {
                // The date is read from the date picker of the layout chosen by the app-wide
                // converter's current style. A null result means no date is chosen.
                Application.Current.Resources.TryGetValue("PickerConverter", out var data);
                CustomEntryConverter pickerConverter = (CustomEntryConverter)data;
                if (pickerConverter.TypeEnumValue == EntryTypeEnum.OutLined)
                {
                    return DateTimePickerViewO.NullableDate;
                }
                return DateTimePickerView.NullableDate;
            }
        }

        /// <summary>
        /// Gets or sets the picker title.
        /// </summary>
        /// <value>
        /// The picker title.
        /// </value>
        public string PickerTitle
        {
            get { return (string)GetValue(PickerTitleProperty); }
            set
            {
                SetValue(PickerTitleProperty, value);
                OnPropertyChanged(nameof(PickerTitle));
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set
            {
                SetValue(TitleProperty, value);
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>
        /// The selected item.
        /// </value>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set
            {
                SetValue(SelectedItemProperty, value);
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Nulls the or empty validatetion.
        /// </summary>
        /// <returns></returns>
        internal async Task<bool> NullOrEmptyValidatetion()
        {
            // A field that is not required always passes, and any red border left from an earlier
            // failure is cleared.
            if (IsRequired)
            {
                // An id of 0 counts as nothing chosen. This also covers an item whose Id is 0 or
                // whose Value does not parse as an int.
                if (GetSelectedItemIdAsInt() == 0)
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"),
                        Title + " " + LocalizationHelper.GetString("IsRequired"),
                        ToastNotificationType.Error);

                    // The toast is shown before the border turns red.
                    ShowErrorFrame();
                    return false;
                }

            }
            HideErrorFrame();
            return true;
        }

        /// <summary>
        /// Gets the ID of the selected item as int.
        /// </summary>
        /// <returns></returns>
        public int GetSelectedItemIdAsInt()
        {
            // Returns 0 for null, for unsupported item types, and when parsing fails.
            int selectedIndex = 0;
            if (SelectedItem == null)
            {
                return 0;
            }

            if (SelectedItem is ComboLookupModel)
            {
                // TryParse leaves selectedIndex at 0 on failure. For example, Value "42" gives 42,
                // while "abc" or "" gives 0.
                int.TryParse(((ComboLookupModel)SelectedItem).Value, out selectedIndex);
                return selectedIndex;
            }
            else if (SelectedItem is BaseItemModel)
            {
                var temp = (BaseItemModel)SelectedItem;
                if (temp != null)
                {
                    // Id is returned as is, so an item whose Id is 0 is indistinguishable from no
                    // selection.
                    selectedIndex = temp.Id;
                }
                return selectedIndex;
            }
            return selectedIndex;
        }

        /// <summary>
        /// Gets the ID of the selected item as string.
        /// </summary>
        /// <returns></returns>
        public string GetSelectedItemIdAsString()
        {
            // Returns an empty string for null and for item types other than the two models below.
            string selectedIndex = string.Empty;
            if (SelectedItem == null)
            {
                return string.Empty;
            }

            if (SelectedItem is ComboLookupModel)
            {
                var temp = (ComboLookupModel)SelectedItem;
                if (temp != null)
                {
                    // The raw Value is returned without parsing, so it can differ from what
                    // GetSelectedItemIdAsInt reports for the same item.
                    selectedIndex = temp.Value;
                }
                return selectedIndex;
            }
            else if (SelectedItem is BaseItemModel)
            {
                var temp = (BaseItemModel)SelectedItem;
                if (temp != null)
                {
                    selectedIndex = temp.Id.ToString();
                }
                return selectedIndex;
            }
            return selectedIndex;
        }

        /// <summary>
        /// Gets or sets the items source.
        /// </summary>
        /// <value>
        /// The items source.
        /// </value>
        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set
            {
                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged(nameof(ItemsSource));
            }
        }

        /// <summary>
        /// Sets the on selected index changed.
        /// </summary>
        /// <param name="onSelectedIndexChanged">The on selected index changed.</param>
        internal void SetOnSelectedIndexChanged(EventHandler onSelectedIndexChanged)
        {

            // The handler goes to only one layout's picker, chosen by the app-wide converter's
            // current style. If the style is neither Vertical nor Outlined, nothing is attached.
            // The handler is never detached here.
            Application.Current.Resources.TryGetValue("PickerConverter", out var data);
            CustomEntryConverter pickerConverter = (CustomEntryConverter)data;
            if (pickerConverter.TypeEnumValue == EntryTypeEnum.Vertical)
            {
                EntryPickerView.SelectedIndexChanged += onSelectedIndexChanged;
            }
            else if (pickerConverter.TypeEnumValue == EntryTypeEnum.OutLined)
            {
                EntryPickerViewO.SelectedIndexChanged += onSelectedIndexChanged;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VerticalCustomPicker"/> is required.
        /// </summary>
        /// <value>
        ///   <c>true</c> if required; otherwise, <c>false</c>.
        /// </value>
        public bool IsRequired
        {
            get { return (bool)GetValue(RequiredProperty); }
            set
            {
                SetValue(RequiredProperty, value);
                OnPropertyChanged(nameof(IsRequired));
            }
        }

        /// <summary>
        /// The required property
        /// </summary>
        public static readonly BindableProperty RequiredProperty =
            BindableProperty.Create(nameof(IsRequired), typeof(bool),
                typeof(VerticalCustomPicker), false, BindingMode.TwoWay);

        /// <summary>
        /// Shows the error frame.
        /// </summary>
        private void ShowErrorFrame()
        {
            // Only the dropdown frames are outlined; the date picker frames keep their border.
            // Both layouts are updated so the hidden one matches when it becomes visible.
            EntryPickerViewBorder.BorderColor = Color.Red;
            EntryPickerViewBorderO.BorderColor = Color.Red;
        }

        /// <summary>
        /// Hides the error frame.
        /// </summary>
        private void HideErrorFrame()
        {
            // Transparent rather than a colour, so a valid field shows no outline at all.
            EntryPickerViewBorder.BorderColor = Color.Transparent;
            EntryPickerViewBorderO.BorderColor = Color.Transparent;
        }

        /// <summary>
        /// Handles the DateSelected event of the DateTimePickerView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DateChangedEventArgs"/> instance containing the event data.</param>
        private void DateTimePickerView_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The inner date picker, not this control, is passed on as the sender.
            DateSelectedEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// The picker title property
        /// </summary>
        public static readonly BindableProperty PickerTitleProperty =
            BindableProperty.Create(nameof(PickerTitle), typeof(string),
                typeof(VerticalCustomPicker), null, BindingMode.TwoWay);

        /// <summary>
        /// The title property
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string),
                typeof(VerticalCustomPicker), null, BindingMode.TwoWay);

        /// <summary>
        /// The selected item property
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object),
                typeof(VerticalCustomPicker), null, BindingMode.TwoWay);

        /// <summary>
        /// The items source property
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList),
                typeof(VerticalCustomPicker), null, BindingMode.TwoWay);
    }
}
