/*
 * Page built from a pending task: binds a view model made from that task, and its cancel handler
 * pops the page off the navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FieldServiceMobile.Models;
using FieldServiceMobile.ViewModels;

namespace FieldServiceMobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CrearImpedimentoPage : ContentPage
    {
        public CrearImpedimentoPage(TareaPendiente tareaPendiente)
        {
			InitializeComponent ();
            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            BindingContext = new CrearImpedimentoViewModel(tareaPendiente);

        }
        async void Cancelar_Clicked(object sender,EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
