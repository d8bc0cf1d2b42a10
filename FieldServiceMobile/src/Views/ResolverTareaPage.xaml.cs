/*
 * Code-behind for a task page: the constructor passes the pending task, sintomas, affected hoses
 * and parts list to a ResolverTareaViewModel bound as context, and cancelling pops the page.
 */
using FieldServiceMobile.Models;
using FieldServiceMobile.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FieldServiceMobile.Views
{
    public partial class ResolverTareaPage : ContentPage
    {
        public ResolverTareaPage(TareaPendiente tareaPendiente, List<CatalogoDeFalla> sintomas, List<MangueraViewModel> ManguerasAfectadas, List<RepuestoTransaccionViewModel> responseApiRepuestos)
        {
            InitializeComponent();
            this.BindingContext = new ResolverTareaViewModel(tareaPendiente, sintomas, ManguerasAfectadas, responseApiRepuestos);
        }

        private async void Cancelar_Clicked(object sender, EventArgs e)
        {
            // Removes this page from the navigation stack; the handler is async void to match the
            // event signature.
            await Navigation.PopAsync();
        }
    }
}
