/*
 * Page that binds each new instance to a fresh CrearSolicitudViewModel and pops itself off the
 * navigation stack on cancel.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FieldServiceMobile.ViewModels;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CrearSolicitudPage : ContentPage
    {
        public CrearSolicitudPage()
        {
            InitializeComponent();

            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            this.BindingContext = new CrearSolicitudViewModel();
        }

        private async void Cancelar_Clicked(object sender, EventArgs e)
        {
            // Returns to the page beneath this one on the stack.
            await Navigation.PopAsync();
        }
    }
}
