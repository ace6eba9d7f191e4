namespace Valdelor.Etailer.Helpers
{
    /// <summary>
    /// The customers this app is built for; App.AppCustomer picks constants and theme by it.
    /// </summary>
    public enum ValdelorMobileEtailerCustomerEnum
    {
        Default,
        FenreVio,
        TeldeVio,
        Ralderel,
        Dornetec,
        Zalmera,
        Lornetia,
        Beltato,
        Zenralia,
        DrabeNor,
        EgyptTelleren
    }

    public enum SplashScreenTypeEnum
    {
        Logo,
        Image,
        Gif,
        Mp4
    }

    public enum ToastNotificationType
    {
        Info,
        Success,
        Warning,
        Error
    }
}
