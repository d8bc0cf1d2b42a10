/*
 * Builds the page from its compiled XAML and binds it to a DetalleEncuestaViewModel made from the
 * given ticket.
 */
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FieldServiceMobile.ViewModels;
using FieldServiceMobile.Models;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetalleEncuestaPage : ContentPage
    {
        public DetalleEncuestaPage(TicketTecnicosModel ticket)
        {
            InitializeComponent();
            // Each page gets its own view model for the ticket it was opened with.
            BindingContext = new DetalleEncuestaViewModel(ticket);
        }
    }
}
