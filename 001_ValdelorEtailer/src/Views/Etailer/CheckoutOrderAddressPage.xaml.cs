/*
 * Runs the checkout step where the customer picks a delivery address and, unless it doubles as
 * billing, an invoice address, then saves both through WebApiService and moves on to payment or
 * delivery-time selection. On the first OnAppearing it fetches address settings once and caches
 * them, then loads the shipping list and, when the billing grid is visible, the invoice list. Each
 * list is rebuilt into its own AddressViewModel, and Id -1 marks a synthetic entry (store pickup
 * or no invoice). Adding an address subscribes to MessagingCenter messages before pushing
 * AddCustomerAddressPage; those messages reload both lists and preselect the new id.
 * DeliveryAddressId and InvoiceAddressId carry a chosen address across reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq; 
using System.Threading.Tasks;
using Newtonsoft.Json;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckoutOrderAddressPage : ContentPage
    {
        /// <summary>
        /// Rebuilt on every shipping load and null until the first load finishes;
        /// btnContinue_Clicked treats null as no delivery selection.
        /// </summary>
        AddressViewModel DeliveryViewModel;
        AddressViewModel InvoiceViewModel;
        /// <summary>
        /// Null until GetAddressSettings succeeds. Both address loaders fetch it when it is null
        /// and then call themselves again.
        /// </summary>
        AddressSettingsModel addressSettings;
        /// <summary>
        /// True only until the first OnAppearing that loads. Returning to this page later does not
        /// reload it; later reloads come from the MessagingCenter handlers instead.
        /// </summary>
        private bool ReDeliver = true;
        InvoiceAddressResponseModel invoiceAddressResponse;
        ShippingAddressResponseModel shippingAddressResponse;
        /// <summary>
        /// Zero means no remembered delivery selection. btnInvoiceAddAddress_Clicked and the
        /// NewDeliveryAddressAdded handler set it so the next shipping load reselects that id.
        /// </summary>
        private int DeliveryAddressId = 0;
        /// <summary>
        /// Zero means no remembered invoice selection. btnDeliveryAddAddress_Clicked and the
        /// NewInvoiceAddressAdded handler set it.
        /// </summary>
        private int InvoiceAddressId = 0;
        public CheckoutOrderAddressPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");

            Title = LocalizationHelper.GetString("DeliveryInfo");
        }
        
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Task.Yield hands control back to the caller, so the rest of the method runs as a
            // continuation after OnAppearing has returned.
            await Task.Yield();

            // A basket refresh makes this page useless. The user is warned with a five-second
            // toast and sent back to the root page, and the pop is not awaited. This method does
            // not clear the preference.
            if (Utils.GetBoolPreferences(Constants.keyBasketHasBeenRefreshed))
            {
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("BasketHasBeenRefreshedPleaseRetryAgain"), ToastNotificationType.Warning, 5);
                Navigation.PopToRootAsync();
            }
            else
            {
                await Task.Delay(100);

                if (ReDeliver)
                {
                    GetDeliveryAddresses();

                    // The invoice list loads here only when the billing grid is already shown.
                    // Otherwise chckChanged loads it when the checkbox is unchecked.
                    if (grdBillingAddress.IsVisible)
                    {
                        GetInvoiceAddresses();
                    }

                    ReDeliver = false;
                }
            }
        }

        /// <summary>
        /// Async void wrapper for event-style callers. It shows the spinner around the load and
        /// then starts a customer info request without awaiting it.
        /// </summary>
        private async void GetDeliveryAddresses()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            await GetDeliveryAddressesAsync();

            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });

            GetCustomerInfo();
        }

        private async Task GetCustomerInfo()
        {
             await WebApiService.GetCustomerInfo();
        }

        /// <summary>
        /// Works in two phases. If addressSettings is null it fetches the settings, stores them and
        /// calls itself again, and that call takes the loading branch because the field is now set.
        /// If the settings request fails, only an alert may show, and the delivery view model stays
        /// as it was.
        /// </summary>
        private async Task GetDeliveryAddressesAsync()
        {
            if (addressSettings != null)
            {
                TaskResponse response = await WebApiService.GetShippingAddresses();

                if (response.IsSucceed)
                {
                    shippingAddressResponse = (ShippingAddressResponseModel)response.Data;
                    var list = shippingAddressResponse.Addresses;

                    AddressModel firstItem = null;
                    // When the response's MagazadanAl flag is set, a pickup entry is built with Id
                    // -1. The delivery tap, the fast-delivery tap and chckChanged all test for
                    // that id.
                    if (shippingAddressResponse.MagazadanAl)
                    {
                        firstItem = new AddressModel()
                        {
                            Id = -1,
                            IsClickAndCollect = true,
                            Description = LocalizationHelper.GetString("GetFromStore"),
                            DistrictName = string.Format(LocalizationHelper.GetString("GetFromStoreDesc"), Utils.GetStringPreferences(Constants.keyDeliveryZoneName)),
                        };

                        // For Zenralia, the pickup entry shows the bare zone name instead of the
                        // formatted description.
                        if (App.AppCustomer == ValdelorMobileEtailerCustomerEnum.Zenralia)
                        {
                            firstItem.DistrictName = Utils.GetStringPreferences(Constants.keyDeliveryZoneName);
                        }
                    }

                    // Without EveTeslim the server's addresses are dropped. For example, EveTeslim
                    // false with MagazadanAl true leaves only the pickup entry, and with both
                    // false the list ends up empty.
                    if (!shippingAddressResponse.EveTeslim)
                    {
                        list.Clear();
                    }

                    foreach (var item in list)
                    {
                        // Address2 is appended to Address1 with no separator, and the address
                        // models are changed in place before binding.
                        item.Address1 += item.Address2;

                        // The county is joined to the district. For example, DistrictName "Center"
                        // with CountyName "North" becomes "Center/North".
                        if (!string.IsNullOrEmpty(item.CountyName))
                            item.DistrictName = item.DistrictName + "/" + item.CountyName;
                    }

                    // The pickup entry is inserted after the loop, so its Description and
                    // DistrictName are not altered by it.
                    if (firstItem != null)
                    {
                        list.Insert(0, firstItem);
                    }
                    
                    DeliveryViewModel = new AddressViewModel(list);

                    // Reapplies a remembered selection after a reload. FirstOrDefault yields null
                    // when no address has that id.
                    if (DeliveryAddressId != 0)
                    {
                        DeliveryViewModel.UpdateSelected(DeliveryViewModel.Addresses.FirstOrDefault(c => c.Id == DeliveryAddressId));
                    }

                    // The list and the fast delivery grid bind to the view model, so selection and
                    // IsFastDeliverSelected show there. The other two views bind to the raw
                    // response.
                    DeliveryAddressList.BindingContext = DeliveryViewModel;
                    AddressesAndFastDeliveryItem.BindingContext = shippingAddressResponse;
                    FastDeliveryGrid.BindingContext = DeliveryViewModel;
                    FastDeliveryDescriptionTextView.BindingContext = shippingAddressResponse;
                }
                else
                {
                    // On failure an empty view model is bound, so continuing reports a missing
                    // delivery address. The alert appears only when the response asks for it with
                    // ShowError.
                    DeliveryViewModel = new AddressViewModel(new List<AddressModel>());
                    DeliveryAddressList.BindingContext = DeliveryViewModel;
                    FastDeliveryGrid.BindingContext = DeliveryViewModel;

                    if (response.ShowError)
                    {
                        await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                    }
                }
            }
            else
            {
                TaskResponse response = await WebApiService.GetAddressSettings();

                if (response.IsSucceed)
                {
                    AddressSettingsResponseModel data = (AddressSettingsResponseModel)response.Data;
                    addressSettings = data.AddressSettings;
                    // The billing-step flag is stored in UserHelper, and SendAddressInfoAsync
                    // reads it back to choose how the billing address is saved. Disabling the step
                    // also hides the "same as delivery" checkbox row.
                    UserHelper.GetInstance.SetDisableBillingAddressCheckoutStep(addressSettings.DisableBillingAddressCheckoutStep);
                    grdAsBillingAddress.IsVisible = !UserHelper.GetInstance.GetDisableBillingAddressCheckoutStep();
                    await GetDeliveryAddressesAsync();
                }
                else
                {
                    if (response.ShowError)
                    {
                        await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                    }
                }

            }
        }

        private async void OnCollectionViewSelectionChangedAsync(object sender, SelectionChangedEventArgs e)
        {

        }
        
        /// <summary>
        /// Except for FenreVio, a pickup selection forces the checkbox off. Setting
        /// IsChecked raises this handler again, and the second pass takes the unchecked branch.
        /// </summary>
        private void chckChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The handler is wired to PropertyChanged, so notifications for any other checkbox
            // property are ignored.
            if (e.PropertyName != CheckBox.IsCheckedProperty.PropertyName)
                return;
            if (App.AppCustomer != ValdelorMobileEtailerCustomerEnum.FenreVio)
            {
                if (DeliveryViewModel != null && DeliveryViewModel.GetSelectedItem() != null && DeliveryViewModel.GetSelectedItem().Id == -1)
                {
                    chkAsBillingAddress.IsChecked = false;
                }
            }

            // Unchecked means a separate invoice address is needed. The billing grid is shown and
            // the invoice list is fetched again on each uncheck.
            if (!chkAsBillingAddress.IsChecked)
            {
                grdBillingAddress.IsVisible = true;

                GetInvoiceAddresses();

            }
            else
            {
                grdBillingAddress.IsVisible = false;
            }

        }

        /// <summary>
        /// Same spinner wrapper as GetDeliveryAddresses, without the customer info request.
        /// </summary>
        private async void GetInvoiceAddresses()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            await GetInvoiceAddressesAsync();

            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }

        /// <summary>
        /// Same two-phase settings-then-load flow as GetDeliveryAddressesAsync. Unlike that method,
        /// this path does not update the billing-step flag or the checkbox row's visibility.
        /// </summary>
        private async Task GetInvoiceAddressesAsync()
        {
            if (addressSettings != null)
            {
                TaskResponse response = await WebApiService.GetInvoiceAddresses();

                if (response.IsSucceed)
                {
                    invoiceAddressResponse = (InvoiceAddressResponseModel)response.Data;
                    var list = invoiceAddressResponse.Addresses;

                    // In the invoice list, Id -1 means "no invoice". It goes through the loop
                    // below, which leaves it unchanged when Address2 and CountyName are empty. It
                    // is only inserted for Dornetec.
                    AddressModel addressNotInvoice = new AddressModel();
                    addressNotInvoice.Id = -1;
                    addressNotInvoice.Address1 = LocalizationHelper.GetString("NoInovice");
                    addressNotInvoice.DistrictName = LocalizationHelper.GetString("ReceiptDesc");
                    addressNotInvoice.NoInvoiceRequired = true;

                    if (App.AppCustomer == ValdelorMobileEtailerCustomerEnum.Dornetec)
                    {
                        list.Insert(0, addressNotInvoice);
                    }
                    foreach (var item in list)
                    {
                        // Same Address1 and district merging as the shipping list, applied to
                        // every entry, including the no-invoice entry when it was inserted.
                        item.Address1 += item.Address2;
                        if (!string.IsNullOrEmpty(item.CountyName))
                            item.DistrictName = item.DistrictName + "/" + item.CountyName;
                    }

                    InvoiceViewModel = new AddressViewModel(list);

                    // Reapplies a remembered invoice selection after a reload, such as after a new
                    // invoice address has been added.
                    if (InvoiceAddressId != 0)
                    {
                        InvoiceViewModel.UpdateSelected(InvoiceViewModel.Addresses.FirstOrDefault(c => c.Id == InvoiceAddressId));

                    }
                    InvoiceAddressList.BindingContext = InvoiceViewModel;
                }
                else
                {
                    // On failure an empty invoice model is bound. If the checkbox is unchecked,
                    // continuing then warns that no invoice address is selected.
                    InvoiceViewModel = new AddressViewModel(new List<AddressModel>());
                    InvoiceAddressList.BindingContext = InvoiceViewModel;

                    if (response.ShowError)
                    {
                        await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                    }
                }
            }
            else
            {
                TaskResponse response = await WebApiService.GetAddressSettings();

                if (response.IsSucceed)
                {
                    AddressSettingsResponseModel data = (AddressSettingsResponseModel)response.Data;
                    addressSettings = data.AddressSettings;
                    await GetInvoiceAddressesAsync();
                }
                else
                {
                    if (response.ShowError)
                    {
                        await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                    }
                }

            }
        }

        /// <summary>
        /// A delivery address is always required. An invoice address is required only while
        /// chkAsBillingAddress is unchecked, whether or not its row is visible.
        /// </summary>
        async void btnContinue_Clicked(object sender, EventArgs e)
        {

            if (DeliveryViewModel == null || DeliveryViewModel.GetSelectedItem() == null)
            {
                await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("DeliveryAddressWarning"), LocalizationHelper.GetString("Ok"));
                return;
            }
            if (!chkAsBillingAddress.IsChecked)
            {
                if (InvoiceViewModel == null || InvoiceViewModel.GetSelectedItem() == null)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("InvoiceAddressWarning"), LocalizationHelper.GetString("Ok"));
                    return;
                }
            }

            await SendAddressInfoAsync();
        }

        /// <summary>
        /// Saves the billing address first and saves the delivery address only if that call
        /// succeeds with Code 1. After both succeed, it refreshes the cart and navigates. A
        /// transport failure shows the response's Message, and a server Code other than 1 shows the
        /// data's Message. The two outer branches differ only in which id is sent as the billing
        /// address.
        /// </summary>
        private async Task SendAddressInfoAsync()
        {
            if (!UserHelper.GetInstance.GetDisableBillingAddressCheckoutStep())
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    indicator.IsRunning = true;
                });

                // With the checkbox checked, the delivery id doubles as billing. For example,
                // delivery Id 42 gives SaveBillingAddress(42); otherwise the selected invoice id
                // is sent.
                TaskResponse response1 = await WebApiService.SaveBillingAddress(chkAsBillingAddress.IsChecked == true ? DeliveryViewModel.GetSelectedItem().Id : InvoiceViewModel.GetSelectedItem().Id);

                Device.BeginInvokeOnMainThread(() =>
                {
                    indicator.IsRunning = false;
                });

                if (response1.IsSucceed)
                {
                    ResponseInfoModel data = (ResponseInfoModel)response1.Data;
                    if (data.Code == 1)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });

                        // The fast delivery choice is sent together with the delivery address.
                        TaskResponse response2 = await WebApiService.SaveDeliveryAddress(DeliveryViewModel.GetSelectedItem().Id, DeliveryViewModel.IsFastDeliverSelected);

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = false;
                        });

                        if (response2.IsSucceed)
                        {
                            ResponseInfoModel data2 = (ResponseInfoModel)response2.Data;

                            if (data2.Code == 1)
                            {
                                // The cart is fetched and applied through ShoppingCartHelper
                                // before leaving this page.
                                ShoppingCartResponseModel response5 = await ShoppingCartHelper.GetInstance.GetShoppingCart(this, true, true);
                                await ShoppingCartHelper.GetInstance.SetShoppingCartInfo(this, response5);

                                // Fast delivery skips the delivery time step and goes straight to
                                // payment methods.
                                if (DeliveryViewModel.IsFastDeliverSelected)
                                {
                                    await Shell.Current.Navigation.PushAsync(new CheckoutPaymentMethodsPage());
                                }
                                else
                                {
                                    await Shell.Current.Navigation.PushAsync(new DeliveryTimeSummaryPage(false));
                                }
                            }
                            else
                            {
                                await DisplayAlert(LocalizationHelper.GetString("Info"), data2.Message, LocalizationHelper.GetString("Ok"));
                            }
                        }
                        else
                        {
                            await DisplayAlert(LocalizationHelper.GetString("Info"), response2.Message, LocalizationHelper.GetString("Ok"));
                        }

                    }
                    else
                    {
                        await DisplayAlert(LocalizationHelper.GetString("Info"), data.Message, LocalizationHelper.GetString("Ok"));
                    }
                }
                else
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response1.Message, LocalizationHelper.GetString("Ok"));
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    indicator.IsRunning = true;
                });

                // With the billing step disabled, the delivery address id is always saved as the
                // billing address, whatever the checkbox state.
                TaskResponse response1 = await WebApiService.SaveBillingAddress(DeliveryViewModel.GetSelectedItem().Id);

                Device.BeginInvokeOnMainThread(() =>
                {
                    indicator.IsRunning = false;
                });

                if (response1.IsSucceed)
                {
                    ResponseInfoModel data = (ResponseInfoModel)response1.Data;
                    if (data.Code == 1)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = true;
                        });

                        // From here on this branch matches the enabled-billing branch: the
                        // delivery save, the cart refresh and the same two navigation targets.
                        TaskResponse response2 = await WebApiService.SaveDeliveryAddress(DeliveryViewModel.GetSelectedItem().Id, DeliveryViewModel.IsFastDeliverSelected);

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            indicator.IsRunning = false;
                        });

                        if (response2.IsSucceed)
                        {
                            ResponseInfoModel data2 = (ResponseInfoModel)response2.Data;
                            if (data2.Code == 1)
                            {

                                ShoppingCartResponseModel response5 = await ShoppingCartHelper.GetInstance.GetShoppingCart(this, true, true);
                                await ShoppingCartHelper.GetInstance.SetShoppingCartInfo(this, response5);

                                if (DeliveryViewModel.IsFastDeliverSelected)
                                {
                                    await Shell.Current.Navigation.PushAsync(new CheckoutPaymentMethodsPage());
                                }
                                else
                                {
                                    await Shell.Current.Navigation.PushAsync(new DeliveryTimeSummaryPage(false));
                                }
                            }
                            else
                            {
                                await DisplayAlert(LocalizationHelper.GetString("Info"), data2.Message, LocalizationHelper.GetString("Ok"));

                            }
                        }
                        else
                        {
                            await DisplayAlert(LocalizationHelper.GetString("Info"), response2.Message, LocalizationHelper.GetString("Ok"));
                        }
                    }
                    else
                    {
                        await DisplayAlert(LocalizationHelper.GetString("Info"), data.Message, LocalizationHelper.GetString("Ok"));
                    }
                }
                else
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response1.Message, LocalizationHelper.GetString("Ok"));

                }
            }
        }

        private async void btnDeliveryAddAddress_Clicked(object sender, EventArgs e)
        {
            // Remembers the current invoice selection so it survives the reloads that follow
            // adding a delivery address. The empty catch absorbs the exception when
            // InvoiceViewModel is null or nothing is selected, and InvoiceAddressId then stays
            // unchanged.
            try
            {
                var address = InvoiceViewModel.Addresses.FirstOrDefault(c => c.IsSelected);
                InvoiceAddressId = address.Id;
            }
            catch { }

            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            // A customer info request runs under the spinner before navigation. Here its result
            // does not decide whether the add page opens.
            TaskResponse response = await WebApiService.GetCustomerInfo();
            var customerInfo = ((RegisterInfoResponseModel)response.Data);

            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });

            // The subscriptions must be in place before pushing, so the message sent back from
            // AddCustomerAddressPage reaches this page.
            HandleAddressListNeedsToBeRefreshed();
            await Shell.Current.Navigation.PushAsync(new AddCustomerAddressPage(0, AddressTypeEnum.Delivery));
        }

        private async void btnInvoiceAddAddress_Clicked(object sender, EventArgs e)
        {
            // Mirrors the delivery button: it keeps the current delivery selection across the
            // coming reloads, and the empty catch covers a null model or no selection.
            try
            {
                var address = DeliveryViewModel.Addresses.FirstOrDefault(c => c.IsSelected);
                DeliveryAddressId = address.Id;
            }
            catch { }

            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            TaskResponse response = await WebApiService.GetCustomerInfo();
            var customerInfo = ((RegisterInfoResponseModel)response.Data);

            // Unlike the delivery button, this one opens the add page only when customer info came
            // back, and otherwise shows the response's message.
            if (customerInfo != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    indicator.IsRunning = false;
                });

                HandleAddressListNeedsToBeRefreshed();
                await Shell.Current.Navigation.PushAsync(new AddCustomerAddressPage(0, AddressTypeEnum.Invoice));
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    indicator.IsRunning = false;
                });

                await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
            }



        }

        /// <summary>
        /// Each message handler is unsubscribed before it is subscribed again, so repeated
        /// add-button clicks leave one handler per message and not a growing set that would reload
        /// several times.
        /// </summary>
        public void HandleAddressListNeedsToBeRefreshed()
        {
            MessagingCenter.Unsubscribe<AddCustomerAddressPage, int>(this, "NewDeliveryAddressAdded");
            // The int argument is the id of the newly added address. Storing it makes the
            // following reload select it, and both lists are reloaded, each keeping its remembered
            // selection.
            MessagingCenter.Subscribe<AddCustomerAddressPage, int>(this, "NewDeliveryAddressAdded", (MessagingCenter, arg) =>
            {
                DeliveryAddressId = arg;
                GetDeliveryAddresses();
                GetInvoiceAddresses();
            });

            MessagingCenter.Unsubscribe<AddCustomerAddressPage, int>(this, "NewInvoiceAddressAdded");
            // Same as the delivery message, but it remembers the new invoice id and reloads the
            // invoice list first.
            MessagingCenter.Subscribe<AddCustomerAddressPage, int>(this, "NewInvoiceAddressAdded", (MessagingCenter, arg) =>
            {
                InvoiceAddressId = arg;
                GetInvoiceAddresses();
                GetDeliveryAddresses();
            });
        }

        private async void InvoiceAddressListTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Each row's StackLayout carries its AddressModel as BindingContext, so the tapped row
            // identifies the address.
            AddressModel model = (AddressModel)((StackLayout)sender).BindingContext;

            if (model != null)
            {
                // Selection is cleared before the new item is marked, so only one invoice address
                // stays selected.
                InvoiceViewModel.ClearSelected();
                InvoiceViewModel.UpdateSelected(model);

                // For guests, the selected address's FaxNumber is stored under the invoice phone
                // key.
                if (UserHelper.GetInstance.IsUserGuest())
                {
                    await Utils.SaveStringPreferences(Constants.keyGuestPhoneNumberOnInvoiceAddres, model.FaxNumber);
                }
            }



        }

        private async void DeliveryAddressListTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            AddressModel model = (AddressModel)((StackLayout)sender).BindingContext;

            if (model != null)
            {
                DeliveryViewModel.ClearSelected();
                DeliveryViewModel.UpdateSelected(model);

                if (UserHelper.GetInstance.IsUserGuest())
                {
                    await Utils.SaveStringPreferences(Constants.keyGuestPhoneNumberOnDeliveryAddres, model.FaxNumber);
                }

                // Choosing pickup (Id -1) turns fast delivery off and forces separate billing.
                // Unchecking raises chckChanged, which shows the billing grid and loads the
                // invoice list.
                if (DeliveryViewModel != null && DeliveryViewModel.GetSelectedItem() != null && DeliveryViewModel.GetSelectedItem().Id == -1)
                {
                    if (DeliveryViewModel.IsFastDeliverSelected)
                    {
                        // Negating true always gives false here, so the border below always turns
                        // white.
                        DeliveryViewModel.IsFastDeliverSelected = !DeliveryViewModel.IsFastDeliverSelected;
                        FastDeliveryContainer.Border = new Xamarin.Forms.PancakeView.Border { Color = DeliveryViewModel.IsFastDeliverSelected ? Color.Orange : Color.White };
                    }
                    chkAsBillingAddress.IsChecked = false;
                }
            }


        }

        private void FastDeliveryTapGestureRecognizer_tapped(object sender, EventArgs e)
        {
            // A non-empty warning blocks the toggle entirely, and the user only sees the alert.
            if (!string.IsNullOrEmpty(shippingAddressResponse.FastDeliveryWarning))
            {
                showFastDeliveryWarning();
                return;
            }

            DeliveryViewModel.IsFastDeliverSelected = !DeliveryViewModel.IsFastDeliverSelected;

            // The border mirrors the toggle: orange while fast delivery is selected, white
            // otherwise.
            FastDeliveryContainer.Border = new Xamarin.Forms.PancakeView.Border { Color = DeliveryViewModel.IsFastDeliverSelected ? Color.Orange : Color.White };

            // Fast delivery and pickup exclude each other. Turning fast delivery on while pickup
            // is selected clears the delivery selection, the reverse of what the delivery tap
            // handler does.
            if (DeliveryViewModel.GetSelectedItem() != null && DeliveryViewModel.GetSelectedItem().Id == -1 && DeliveryViewModel.IsFastDeliverSelected)
            {
                DeliveryViewModel.ClearSelected();
            }
        }

        /// <summary>
        /// Async void, so the tap handler returns at once without waiting for the alert to close.
        /// </summary>
        private async void showFastDeliveryWarning()
        {
            await DisplayAlert(LocalizationHelper.GetString("Info"), shippingAddressResponse.FastDeliveryWarning, LocalizationHelper.GetString("Ok"));
        }

    }
}
