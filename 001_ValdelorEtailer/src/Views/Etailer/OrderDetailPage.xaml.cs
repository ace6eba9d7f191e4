/*
 * Shows one order's details, fetched by order number, and offers reorder, additional order,
 * e-bill, delivery-zone call and cancellation actions. The constructor starts the fetch without
 * waiting for it. On success, orderDetail is filled first, then the summary labels, then the cart
 * totals and product list, and then the main container is shown; the action handlers later read
 * orderDetail. Cancellation is a chain: the reasons are fetched and shown in a selection popup,
 * the chosen reason id is kept in itemId, and a note may be gathered through an editor popup
 * before SetOrderCancelReasonChoose sends them. Popup results arrive through MessagingCenter
 * subscriptions that remove themselves on first delivery.
 */
using Valdelor.Etailer.Views.Partial;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OrderDetailPage : ContentPage
	{
		string orderNo;
		Models.OrderDetailModel orderDetail;
		/// <summary>
		/// Id of the cancel reason picked in the popup, kept so the later editor-note callback can
		/// send it with the typed note.
		/// </summary>
		int itemId;
		public OrderDetailPage(string orderNo)
		{
			InitializeComponent();
			// The template is built in code by LoadDataTemplate, so it must be set before
			// ItemsSource is given in PostCartResponse.
			list_orderProducts.ItemTemplate = new DataTemplate(LoadDataTemplate);
			NavigationPage.SetBackButtonTitle(this, "");
			this.orderNo = orderNo;
			Title = Helpers.LocalizationHelper.GetString("OrderDetail");
			// Not awaited, so the page appears before the data arrives and the main container
			// stays hidden until the fetch succeeds.
			GetOrderDetails();
			DependencyService.Get<Interfaces.IFirebaseAnalyticsService>()?.SetCurrentScreen(Title, typeof(OrderDetailPage).Name);
		}



		protected override void OnAppearing()
		{
			base.OnAppearing();
		}
		
		/// <summary>
		/// The indicator runs for the whole fetch and is stopped whether the fetch succeeds or
		/// fails.
		/// </summary>
		private async void GetOrderDetails()
		{

			Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
			await GetOrderDetailsAsync();			
			Device.BeginInvokeOnMainThread(() => indicator.IsRunning = false);
		}

		private async Task GetOrderDetailsAsync()
		{
			Services.TaskResponse response = await Services.WebApiService.GetOrderDetails(orderNo);
			if (response.IsSucceed)
			{
				// Stored before the fill methods run, because both of them read this field rather
				// than the response.
				orderDetail = (Models.OrderDetailModel)response.Data;
				CancelOrderView.BindingContext = orderDetail;
				PostSummaryResponse();
				PostCartResponse();
				ShowMainContainer();
			}
			else
			{
				if (response.ShowError)
				{
					await DisplayAlert(Helpers.LocalizationHelper.GetString("Info"), response.Message, Helpers.LocalizationHelper.GetString("Ok"));
				}
			}
		}

		void ShowMainContainer()
		{
			MainContiner.IsVisible = true;
		}

		private void PostSummaryResponse()
		{
			// An exception at any step leaves the later labels as they were, and the page is still
			// shown.
			try
			{
				if (orderDetail.HasShippingAddress)
				{
					lblDeliveryAddressText.Text = Models.AddressModel.GetShippingAddress(orderDetail.ShippingAddress);
				}
				// When an invoice receipt is chosen, a fixed message replaces the billing address.
				if (!orderDetail.InvoiceReceipt)
				{
					lblInvoiceAddress.Text = Models.AddressModel.GetBillingAddress(orderDetail.BillingAddress);
				}
				else
				{
					lblInvoiceAddress.Text = Helpers.LocalizationHelper.GetString("InvoiceReceiptMessage");
				}
				lblDeliveryInfoSummary.Text = orderDetail.DeliveryDate;

				lblOrderNumber.Text = orderNo;
				lblOrderDate.Text = Convert.ToDateTime(orderDetail.OrderDate).ToString("dd/MM/yyyy HH: mm");
				lblAlternativeProduct.Text = orderDetail.AlternativeProductOption;
				lblPaymentTypeMethod.Text = orderDetail.PaymentMethodFriendlyName;
				// With no note, both the header and the label are hidden, so no empty section
				// shows.
				if (string.IsNullOrEmpty(orderDetail.OrderNote))
				{
					hdrOrderNote.IsVisible = false;
					lblOrderNote.IsVisible = false;					
				}
				else
				{
					lblOrderNote.Text = orderDetail.OrderNote;
				}

				btnAdditionalOrder.IsVisible = orderDetail.IsAdditionalOrderAllowed;

				if (string.IsNullOrEmpty(orderDetail.OBEBillUrl))
				{
					E_Billing_Button.IsVisible = false;
				}
				else
				{
					E_Billing_Button.IsVisible = true;
				}

				// The call row shows only when the delivery zone has a phone number; the tap
				// handler checks the number again.
				if (string.IsNullOrEmpty(orderDetail.DeliveryZone.Phone))
				{
					callDeliveryZoneLayout.IsVisible = false;
				}
				else
				{
					callDeliveryZoneLayout.IsVisible = true;
				}

			}
			catch (Exception)
			{

			}
		}

		private void PostCartResponse()
		{
			try
			{
				var entity = orderDetail.ShoppingCart;
				layoutCartFooterDiscount.IsVisible = true;
				layoutCartFooterTotal.IsVisible = true;
				lblTotalRowValue.Text = entity.OrderTotal.ToString();

				// Coupon amounts are summed as a positive float, then negated for display. For
				// coupons of 5 and 3, the label shows -8.
				var totalDiscount = 0f;
				if (entity.DiscountCoupons.Count == 0)
				{
					layoutCartFooterDiscountCoupon.IsVisible = false;
				}
				else
				{
					layoutCartFooterDiscountCoupon.IsVisible = true;
					for (int i = 0; i < entity.DiscountCoupons.Count; i++)
					{
						totalDiscount += entity.DiscountCoupons[i].Amount;
						// Overwritten on each pass, so only the last coupon's code stays visible.
						lblDiscountCouponCode.Text = "(" + entity.DiscountCoupons[i].CouponCode + ")";
					}
				}
				totalDiscount *= -1;
				lblDiscountCouponRowValue.Text = totalDiscount.ToString();
				// The general discount row shows what is left of the order discount after the
				// coupons. With coupons totalling 8 and an OrderTotalDiscount of 10, it shows -2.
				// With an OrderTotalDiscount of 6, which is below 8, it shows 0 instead of a
				// positive value.
				if (entity.OrderTotalDiscount < totalDiscount * -1)
				{
					lblDiscountRowValue.Text = "0";
				}
				else
				{
					lblDiscountRowValue.Text = ((entity.OrderTotalDiscount - (totalDiscount * -1)) * -1).ToString();
				}

				if (entity.Items.Count > 0)
				{
					list_orderProducts.ItemsSource = entity.Items;
				}
				else
				{
					// An empty cart hides all three footer rows, undoing the visibility set above.
					layoutCartFooterDiscountCoupon.IsVisible = false;
					layoutCartFooterDiscount.IsVisible = false;
					layoutCartFooterTotal.IsVisible = false;
				}
			}
			catch (Exception)
			{

			}
		}

		private async void ReOrder_Clicked(object sender, EventArgs e)
		{
			bool answer = await DisplayAlert(Helpers.LocalizationHelper.GetString("ReorderAlertTitle"), Helpers.LocalizationHelper.GetString("AreYouSureToReOrder"), Helpers.LocalizationHelper.GetString("Ok"), Helpers.LocalizationHelper.GetString("Cancel"));
			if (answer)
			{
				// The indicator is started here and stopped at the end of ReOrderAsync, after
				// either outcome.
				Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
				await ReOrderAsync(orderDetail.OrderId);			

			}
		}

		private async Task ReOrderAsync(long orderId)
		{
			Services.TaskResponse response = await Services.WebApiService.ReOrder(orderId);
			if (response.IsSucceed)
			{
				// Refreshes the shopping cart through its shared helper, so the re-added products
				// appear there.
				Helpers.ShoppingCartHelper.GetInstance.GetShoppingCart(this);
				Helpers.Utils.ShowToast(Helpers.LocalizationHelper.GetString("Info"), Helpers.LocalizationHelper.GetString("ReOrderProductsAddedToCart"), Helpers.ToastNotificationType.Info, 2);
			}
			else
			{
				if (response.ShowError)
				{
					await DisplayAlert(Helpers.LocalizationHelper.GetString("Info"), response.Message, Helpers.LocalizationHelper.GetString("Ok"));
				}
			}
			Device.BeginInvokeOnMainThread(() => indicator.IsRunning = false);
		}

		private async void AddOrder_Clicked(object sender, EventArgs e)
		{
			Services.TaskResponse response = await Services.WebApiService.AdditionalOrder(orderDetail.OrderId);
			if (response.IsSucceed)
			{
				// The parent order id is saved in preferences before the app shell restarts, so
				// the new shell can read which order the additional order belongs to.
				await Helpers.Utils.SaveStringPreferences(Services.Constants.keyAdditionalOrderParentId, orderDetail.OrderId.ToString());
				Helpers.Utils.ShowToast(Helpers.LocalizationHelper.GetString("Info"), Helpers.LocalizationHelper.GetString("AdditionalOrderInfo"), Helpers.ToastNotificationType.Success, 2);
				Helpers.Utils.StartAppShell();
			}
			else
			{
				if (response.ShowError)
				{
					await DisplayAlert(Helpers.LocalizationHelper.GetString("Info"), response.Message, Helpers.LocalizationHelper.GetString("Ok"));
				}
			}
			Device.BeginInvokeOnMainThread(() => indicator.IsRunning = false);

		}
		public async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// get the selected item
			Models.ShoppingCartItemModel selectedItem = (Models.ShoppingCartItemModel) list_orderProducts.SelectedItem;


			// Clearing SelectedItem later raises this event again with no item; the null check
			// stops that from opening a second page.
			if (list_orderProducts.SelectionMode == SelectionMode.Single)
			{
				if (selectedItem != null)
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						// The short delay lets the selection highlight show before the selection
						// is cleared and the product page is pushed.
						await DelayedActionAsync(150, selectedItem);
					});
				}
			}
		}
		public async Task DelayedActionAsync(int delay, Models.ShoppingCartItemModel selectedItem)
		{
			await Task.Delay(delay);
			list_orderProducts.SelectedItem = null;
			await Navigation.PushAsync(new ProductDetailPage((int)selectedItem.ProductId));
		}

		public async Task DelayedActionAsync(int delay, string phone)
		{
			await Task.Delay(delay);
			PlacePhoneCall(phone);
		}
		/// <summary>
		/// Each failure the dialer can raise is caught, so a bad number or a device without a
		/// dialer does nothing.
		/// </summary>
		public void PlacePhoneCall(string number)
		{
			try
			{
				PhoneDialer.Open(number);
			}
			catch (ArgumentNullException anEx)
			{
				// Number was null or white space
			}
			catch (FeatureNotSupportedException ex)
			{
				// Phone Dialer is not supported on this device.
			}
			catch (Exception ex)
			{
				// Other error has occurred.
			}
		}

		private async void CancelOrderButton_Clicked(object sender, EventArgs e)
		{				
			await ShowCancelReasonsAsync();
		}

		private async Task ShowCancelReasonsAsync()
		{
			var response = await Services.WebApiService.GetCancelReasons();
			if (response.IsSucceed)
			{
				var result = (Models.Response.OrderCancelReasonsResponseModel)response.Data;
				// The reason names are copied in list order, so the popup's line numbers map back
				// to ReasonList by position.
				String[] cancelReasons = new String[result.ReasonList.Count];
				for(int i= 0; i<result.ReasonList.Count;i++)								
					cancelReasons[i] = result.ReasonList[i].Name;
				cancelReasonsSelectionPopup.PopupTitle = Helpers.LocalizationHelper.GetString("CancellationReasons");
				cancelReasonsSelectionPopup.ClearAll();
				cancelReasonsSelectionPopup.PopupContent = cancelReasons;
				cancelReasonsSelectionPopup.Show();
				// Subscribed only after the popup is shown and removed on the first message, so
				// each display handles one choice.
				MessagingCenter.Subscribe<StackLayout, Models.PopupModel>(this, "CustomPopupSelection", async (s, args) =>
				{
					MessagingCenter.Unsubscribe<StackLayout, Models.PopupModel>(this, "CustomPopupSelection");
					if (args != null)
					{						
						// The popup numbers its lines from 1 in the reasons' order.
						var item = result.ReasonList[args.Index - 1];
						itemId = item.Id;
						// Reasons that need a description open an editor popup, and the request
						// waits for the note. Other reasons are sent at once with an empty note.
						if (item.IsDescriptionRequired)
						{
							var additionalReasonPopup = new CustomPopUp(CustomPopUp.PopupTypeEnum.Editor,
								CustomPopUp.HeaderType.Information,
								Helpers.LocalizationHelper.GetString("AdditionalCancellationReason"),
								null,
								null,
								null,
								null,
								Helpers.LocalizationHelper.GetString("Continue"),
								Helpers.LocalizationHelper.GetString("Cancel"),
								null, AddAditionalReasonToCancel_Clicked, Negative_Clicked);
							await Xamarin.Forms.Shell.Current.Navigation.PushModalAsync(additionalReasonPopup);
						}
						else
						{
							SetOrderCancelReasonChoose(itemId, "");
						}
					}
				}
				);
			}
			else
			{
				if (response.ShowError)
				{
					await DisplayAlert(Helpers.LocalizationHelper.GetString("Info"), response.Message, Helpers.LocalizationHelper.GetString("Ok"));
				}
			}
		}

		private async void SetOrderCancelReasonChoose(int itemId, string reasonDesc = " ")
		{
			// Sends the order id, the reason id and the note; reasonDesc defaults to a single
			// space when it is omitted.
			var response = await Services.WebApiService.SetOrderCancelReasonChoose((int)orderDetail.OrderId, itemId, reasonDesc);
			if (response.IsSucceed)
			{
				var result = (Models.Response.BaseResponInfoModel)response.Data;
				// The request can succeed while the server still refuses. Only code 1 counts as
				// cancelled and closes this page; other codes show the server's message.
				if (result.ResponseInfo.Code == 1)
				{
					await DisplayAlert(Helpers.LocalizationHelper.GetString("Info"), Helpers.LocalizationHelper.GetString("CancellationSuccessfulMessage"), Helpers.LocalizationHelper.GetString("Ok"));
					await Xamarin.Forms.Shell.Current.Navigation.PopAsync();
				}
				else
				{
					await DisplayAlert(Helpers.LocalizationHelper.GetString("Info"), result.ResponseInfo.Message , Helpers.LocalizationHelper.GetString("Ok"));
				}
			}
			else
			{
				if (response.ShowError)
				{
					await DisplayAlert(Helpers.LocalizationHelper.GetString("Info"), response.Message, Helpers.LocalizationHelper.GetString("Ok"));
				}
			}
		}

		private async void AddAditionalReasonToCancel_Clicked(object sender, EventArgs e)
		{			
			var note = string.Empty;
			// The note comes from the next "editorInput" message sent by a ContentPage, and the
			// handler removes itself on first delivery, so one click yields at most one request.
			MessagingCenter.Subscribe<ContentPage, string>(this, "editorInput", async (s, args) =>
			{
				MessagingCenter.Unsubscribe<ContentPage, string>(this, "editorInput");
				// A null or empty input becomes a space, so the trim check below always applies.
				// For example, "ab" triggers the warning and "abc" is sent.
				note = string.IsNullOrEmpty(args) ? " " : args;
				if (note.Trim().Length < 3)
				{
					await DisplayAlert(Helpers.LocalizationHelper.GetString("Info"), Helpers.LocalizationHelper.GetString("CancelReasonLengthWarning"), Helpers.LocalizationHelper.GetString("Ok"));
				}
				else
				{
					SetOrderCancelReasonChoose(itemId, note);
				}
			});
		}

		private void Negative_Clicked(object sender, EventArgs e)
		{

		}
			

		private void E_Billing_Button_Clicked(object sender, EventArgs e)
		{
			// The URL is opened as given; the button is shown only when OBEBillUrl is non-empty.
			Device.OpenUri(new Uri(orderDetail.OBEBillUrl));
		}

		private async void CallDeliveryZone_Tapped(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(orderDetail.DeliveryZone.Phone))
			{
				// The phone number is the alert title, so the user sees which number will be
				// dialed before confirming.
				var answer = await DisplayAlert(orderDetail.DeliveryZone.Phone, Helpers.LocalizationHelper.GetString("AreYouSureToCall"), Helpers.LocalizationHelper.GetString("Ok"), Helpers.LocalizationHelper.GetString("Cancel"));
				if (answer)
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						// Dialing is delayed by 175 ms after the confirmation closes, then goes
						// through PlacePhoneCall, which catches dialer errors.
						await DelayedActionAsync(175, orderDetail.DeliveryZone.Phone);
					});
				}

			}
		}


	}
}
