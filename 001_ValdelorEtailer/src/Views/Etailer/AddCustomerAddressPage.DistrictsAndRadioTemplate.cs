/*
 * Fills the county and district pickers of the address page from web-service responses and builds
 * the visual content of a radio-button template. ShowCounties receives a response that has already
 * been fetched, while LoadDistrictsAsync fetches districts for a county itself. Both then update
 * their picker on the main thread and preselect either the given id or the id kept in a temporary
 * preference. On failure they clear the picker and can show an alert.
 * CreateRadioButtonTemplateContent returns a frame whose colours follow the checked state of the
 * enclosing RadioButton.
 */
using System;
using Valdelor.Etailer.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using Valdelor.Etailer.Views.Partial;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class AddCustomerAddressPage : ContentPage
    {
        private void ShowCounties(TaskResponse response, int? CountyId)
        {
            // Xamarin.Forms control properties must be set on the UI thread, so all picker changes
            // are queued there.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (response.IsSucceed)
                {
                    // A successful response must carry a List<BaseItemModel>; any other type
                    // throws InvalidCastException here.
                    var field = (List<BaseItemModel>)response.Data;
                    CountyEntry.ItemsSource = field;
                    // An explicit id wins over the stored preference. For example, CountyId 5 with
                    // items 3 and 5 selects item 5. If no item matches, FirstOrDefault gives null
                    // and nothing is selected.
                    if (CountyId != null)
                        CountyEntry.SelectedItem = field.Where(c => c.Id == CountyId).FirstOrDefault();
                    else
                        CountyEntry.SelectedItem = field.Where(c => c.Id == Utils.GetIntPreferences(Constants.keyUserCountyTemp)).FirstOrDefault();
                    // With one county and the state picker hidden, the county picker is hidden and
                    // its only item is forced as the selection, even if the preference pointed
                    // elsewhere.
                    if (field.Count == 1 && !StateEntry.IsVisible)
                    {
                        CountyEntry.IsVisible = false;
                        CountyEntry.SelectedItem = field[0];
                    }
                }
                else
                {
                    // Resetting to an empty list stops counties from an earlier load from staying
                    // selectable.
                    CountyEntry.ItemsSource = new List<BaseItemModel>();
                    CountyEntry.SelectedItem = null;

                    if (response.ShowError)
                        await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
            });
        }

        private async Task LoadDistrictsAsync(int? CountyId, int? DistrictId)
        {
            // CountyId.Value throws when CountyId is null, so callers must pass a county. The last
            // argument is true only for delivery addresses.
            var response = await WebApiService.GetDistricts(CountyId.Value, AddressType, AddressType == AddressTypeEnum.Delivery);
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (response.IsSucceed)
                {
                    var field = (List<BaseItemModel>)response.Data;
                    DistrictEntry.ItemsSource = field;

                    // District selection follows the same rule as counties: the explicit id first,
                    // then the stored temporary district id.
                    if (DistrictId != null)
                        DistrictEntry.SelectedItem = field.Where(c => c.Id == DistrictId).FirstOrDefault();
                    else
                        DistrictEntry.SelectedItem = field.Where(c => c.Id == Utils.GetIntPreferences(Constants.keyUserDistrictTemp)).FirstOrDefault();
                }
                else
                {
                    DistrictEntry.ItemsSource = new List<BaseItemModel>();
                    DistrictEntry.SelectedItem = null;
                    if (response.ShowError)
                        await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
            });
        }

        private Frame CreateRadioButtonTemplateContent()
        {
            var frame = new Frame
            {
                Padding = new Thickness(5),
                CornerRadius = 15f,
                BorderColor = Color.FromHex("#2B79E1"),
                HeightRequest = 120,
                WidthRequest = 120
            };

            // CheckedStates, Checked and Unchecked are the state names that RadioButton moves
            // between. This switches the frame background between blue and light grey.
            var checkedStates = new VisualStateGroup { Name = "CheckedStates" };

            var checkedState = new VisualState { Name = "Checked" };
            checkedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#2B79E1") });
            checkedStates.States.Add(checkedState);

            var uncheckedState = new VisualState { Name = "Unchecked" };
            uncheckedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#f3f2f1") });
            checkedStates.States.Add(uncheckedState);

            VisualStateManager.GetVisualStateGroups(frame).Add(checkedStates);

            var labelStyle = new Style(typeof(Label));

            // The trigger reads IsChecked from the nearest ancestor RadioButton, so labels turn
            // white and bold only while that button is checked.
            var checkedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsChecked", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(RadioButton))),
                Value = "True"
            };
            checkedTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            checkedTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            labelStyle.Triggers.Add(checkedTrigger);

            labelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            labelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });

            var presenter = new ContentPresenter();
            // An implicit Label style in the presenter's resources applies to labels in the
            // presented content, centring them and carrying the checked trigger.
            presenter.Resources.Add(labelStyle);

            frame.Content = presenter;
            return frame;
        }
    }
}
