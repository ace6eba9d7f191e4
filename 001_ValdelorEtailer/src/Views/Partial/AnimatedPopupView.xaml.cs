/*
 * Shows a bottom sheet that lists strings as selectable rows and reports the chosen row through
 * MessagingCenter under "CustomPopupSelection". The bindable properties supply the title, rows,
 * height and selection mode, and Show reads them to build the list and slide the sheet up. Row
 * taps update CurrentSelected and LastSelected, which let a second tap on a selected row clear the
 * choice. In AutoClose mode a tap sends the result and closes the sheet at once; in
 * CloseWithButton mode the Done button sends it. A null payload means no row is selected.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valdelor.Etailer.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnimatedPopupView : StackLayout
    {
        /// <summary>
        /// Row currently marked as selected, or null when nothing is chosen; this is the value sent
        /// as the result.
        /// </summary>
        PopupModel CurrentSelected = null;
        /// <summary>
        /// Row handled by the previous tap, used to detect a second tap on the same row.
        /// </summary>
        PopupModel LastSelected = null;

        public string PopupTitle
        {
            get { return (string)GetValue(PopupTitleProperty); }
            set {
                SetValue(PopupTitleProperty,value);
                OnPropertyChanged(nameof(PopupTitle));
            }
        }

        public string[] PopupContent
        {
            get { return (string[])GetValue(PopupContentProperty); }
            set
            {
                SetValue(PopupContentProperty, value);
                OnPropertyChanged(nameof(PopupContent));
            }
        }

        public double PopupHeight
        {
            get { return (double)GetValue(PopupHeightProperty); }
            set
            {
                SetValue(PopupHeightProperty, value);
                OnPropertyChanged(nameof(PopupHeight));
            }
        }

        public PopupSelectionModes PopupSelectionMode
        {
            get { return (PopupSelectionModes)GetValue(PopupSelectionModeProperty); }
            set
            {
                SetValue(PopupSelectionModeProperty, value);
                OnPropertyChanged(nameof(PopupSelectionMode));
            }
        }

        /// <summary>
        /// Empties the cached rows and the selection state, so the next Show rebuilds the list from
        /// PopupContent.
        /// </summary>
        public void ClearAll()
        {
            PopupList.Clear();
            CurrentSelected = null;
            LastSelected = null;
            cvContent.ItemsSource = null;
        }

        /// <summary>
        /// Rows are built once and reused across Show calls until ClearAll empties them.
        /// </summary>
        List<PopupModel> PopupList = new List<PopupModel>();

        public enum PopupSelectionModes {  AutoClose, CloseWithButton };

        public static readonly BindableProperty PopupTitleProperty = BindableProperty.Create(
            "PopupTitle",
            typeof(string),
            typeof(AnimatedPopupView),
            null,
            BindingMode.TwoWay);


        public static readonly BindableProperty PopupContentProperty = BindableProperty.Create(
            "PopupContent",
            typeof(string[]),
            typeof(AnimatedPopupView),
            null,
            BindingMode.TwoWay);


        public static readonly BindableProperty PopupHeightProperty = BindableProperty.Create(
          "PopupHeight",
          typeof(double),
          typeof(AnimatedPopupView),
          null,
          BindingMode.TwoWay);

        public static readonly BindableProperty PopupSelectionModeProperty = BindableProperty.Create(
          "PopupSelectionMode",
          typeof(PopupSelectionModes),
          typeof(AnimatedPopupView),
          null,
          BindingMode.TwoWay);


        public AnimatedPopupView()
        {
            InitializeComponent();
            // Gives the sheet the tap-to-close behaviour unless a binding sets another mode.
            PopupSelectionMode = PopupSelectionModes.AutoClose;
        }

        /// <summary>
        /// Rows get 1-based indexes in PopupContent order, so ["A","B"] becomes Index 1 "A" and
        /// Index 2 "B". A non-empty list is kept, so later changes to PopupContent show only after
        /// ClearAll.
        /// </summary>
        private async Task LoadList()
        {
            if (PopupList.Count == 0)
            {
                var i = 1;
                foreach (var value in PopupContent)
                {
                    PopupList.Add(new PopupModel
                    {
                        Index = i,
                        Title = value,
                        IsSelected = false
                    });
                    i++;
                }
            }
            cvContent.ItemsSource = PopupList;
            lblPopupTitle.Text = PopupTitle;
            pcContainer.HeightRequest = PopupHeight;
        }

        public async void Show()
        {
            if (PopupSelectionMode == PopupSelectionModes.AutoClose) {
                DoneButton.IsVisible = false;
            }
            await LoadList();
            pcContainer.IsVisible = true;
            // Starts the sheet 600 units below its place and slides it up over 600 ms; the
            // animation is not awaited.
            pcContainer.TranslationY = 600;
            pcContainer.TranslateTo(0, 0,600, Easing.SinInOut);
        }

        void SwipeDownGestureRecognizer_Swiped(System.Object sender, Xamarin.Forms.SwipedEventArgs e)
        {
            CloseAnimation();
        }

        private void CloseImageButton_Clicked(object sender, EventArgs e)
        {
            CloseAnimation();
        }

        async void cvContent_SelectionChanged(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {            
            // Rows are read from the control's SelectedItem rather than from the event arguments.
            var selected = ((PopupModel)cvContent.SelectedItem);
            if(selected != null)
            {
                // Keeps the row's state from before this tap, so a tap on an already selected row
                // can be treated as a deselect.
                var restoreIsSelected = selected.IsSelected;
                if (CurrentSelected != null) {
                    CurrentSelected.IsSelected = false;
                }
                selected.IsSelected = true;
                // Clears the control's own selection so the same row can raise the event again on
                // a later tap; entries with no selected item fall through the null check.
                cvContent.SelectedItem = null;

                CurrentSelected = selected;

                if (PopupSelectionMode == PopupSelectionModes.AutoClose)
                {
                    // Waits briefly so the new selection state can be seen before the sheet
                    // closes.
                    await Task.Delay(50);

                    // A second tap on the row that is still selected, for example row 2 tapped
                    // twice, clears it and sends null instead of the row.
                    if (LastSelected == selected && restoreIsSelected) {
                        selected.IsSelected = false;
                        CurrentSelected = null;
                        LastSelected = null;
                        MessagingCenter.Send<StackLayout, PopupModel>(this, "CustomPopupSelection", null);
                    }
                    else {
                        MessagingCenter.Send<StackLayout, PopupModel>(this, "CustomPopupSelection", CurrentSelected);
                    }
                    CloseAnimation();
                }
                else
                {
                    // CurrentSelected was just set to this row, so this is a second tap on the
                    // same selected row; the choice is cleared without sending anything.
                    if (LastSelected == CurrentSelected && restoreIsSelected)
                    {
                        selected.IsSelected = false;
                        CurrentSelected = null;
                        LastSelected = null;
                    }

                }

                // Recorded even after a deselect, so a third tap on that row finds it unselected
                // and selects it again.
                LastSelected = selected;

            }
        }

        private void DoneButton_Clicked(object sender, EventArgs e)
        {
            // In AutoClose mode the result was already sent on the tap, so the button only closes
            // the sheet.
            if (PopupSelectionMode == PopupSelectionModes.CloseWithButton) {
                if (CurrentSelected == null) {
                    MessagingCenter.Send<StackLayout, PopupModel>(this, "CustomPopupSelection", null);
                }
                else {
                    MessagingCenter.Send<StackLayout, PopupModel>(this, "CustomPopupSelection", CurrentSelected);
                }
            }
            CloseAnimation();
        }

        async void CloseAnimation()
        {
            // Resets the offset first so the slide always runs from the open position down 500
            // units.
            pcContainer.TranslationY = 0;
            // A Show during the slide cancels it (TranslateTo returns true); the sheet then stays.
            if (!await pcContainer.TranslateTo(0, 500, 500, Easing.SinInOut))
                pcContainer.IsVisible = false;
        }
    }
}
