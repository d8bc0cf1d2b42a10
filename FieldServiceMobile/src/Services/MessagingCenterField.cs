namespace FieldServiceMobile.Services
{
    /// <summary>
    /// Held by the login and the offline services; the messages themselves go through
    /// Xamarin.Forms.MessagingCenter.
    /// </summary>
    public class MessagingCenterField
    {
    }
}
