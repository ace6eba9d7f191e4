/*
 * Shapes for the payment-card check result. The outer result has a success flag and message, and
 * its Data holds codes, tokens, the card list and a nested Result with a ResponseData block. Card
 * is the one bindable type here: a card list can show a selection state that updates the screen.
 * The outer type does not derive from BaseResponInfoModel, so its status comes from Sucess and
 * Message, not from ResponseInfo.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms.Internals;
using Xamarin.Forms;
using static Valdelor.Etailer.Helpers.ConstantHelper;
using static Valdelor.Etailer.Models.Response.MasterPassResponseModel;

namespace Valdelor.Etailer.Models.Response
{
    public class CheckMasterPassResponseModel
    {
        /// <summary>
        /// Starts as true on every new instance unless a deserializer or caller sets it to false.
        /// </summary>
        public bool UpdateMasterpassLocalVariables { get; set; } = true;
        public bool Sucess { get; set; }
        public string Message { get; set; }
        public MasterPassResponseModel Data { get; set; }
    }

    public class MasterPassResponseModel
    {
        public string Code { get; set; }
        public string TLVToken { get; set; }
        public string ReferanceNumber { get; set; }
        public string ReferanceNo { get; set; }
        public string Token { get; set; }

        public List<Card> cards { get; set; }

        public Result Result { get; set; }
        public bool RequiredToUpdate { get; set; }

        public string OldCellPhone { get; set; }
    }

    /// <summary>
    /// One stored card. Only IsSelected raises change events; all the other fields are plain
    /// values.
    /// </summary>
    public class Card : INotifyPropertyChanged
    {
        private bool isSelected;

        public string Name { get; set; }

        public string PromtCpin { get; set; }

        public string Value1 { get; set; }
        public string Value2 { get; set; }
        public string IsMasterPassMember { get; set; }
        public string CardStatus { get; set; }
        public string BankIca { get; set; }
        public string LoyaltyCode { get; set; }
        public string ProductName { get; set; }
        public string UniqueId { get; set; }
        public string EftCode { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            // Raises "IsSelected" only when the value really changes, so setting the same value
            // again fires no event.
            set { if (isSelected != value) { isSelected = value; OnPropertyChanged("IsSelected"); } }
        }

        #region INotifyPropertyChanged    
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Invokes the handlers only when at least one is subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }


    /// <summary>
    /// Raw fields of the card service reply; every value, including amount and installmentCount, is
    /// kept as a string.
    /// </summary>
    public class ResponseData
    {
        public string masterCardName { get; set; }
        public string tlvToken { get; set; }
        public string cellPhone { get; set; }
        public string clientIp { get; set; }
        public string referenceNo { get; set; }
        public string responseCode { get; set; }
        public string responseDescription { get; set; }
        public string url3D { get; set; }
        public string url3DSuccess { get; set; }
        public string url3DError { get; set; }
        public string newMsisdn { get; set; }
        public string internalResponseCode { get; set; }
        public string internalResponseDescription { get; set; }
        public string token { get; set; }
        public string transactionId { get; set; }
        public string accountStatus { get; set; }
        public string amount { get; set; }
        public string orderNo { get; set; }
        public string installmentCount { get; set; }
    }

    /// <summary>
    /// Pairs the response data with the return URL given in the same reply.
    /// </summary>
    public class Result
    {
        public ResponseData responseData { get; set; }
        public string returnUrl { get; set; }
    }


}
