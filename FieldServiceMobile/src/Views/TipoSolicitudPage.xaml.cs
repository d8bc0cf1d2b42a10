using System;
using FieldServiceMobile.Services;
using FieldServiceMobile.ViewModels;
using FieldServiceMobile.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TipoSolicitudPage : ContentPage
	{
		MenuTipoSolicitudViewModel menuTipoSolicitudViewModel;
		NavigationService navigationService;

		public TipoSolicitudPage()
		{
			InitializeComponent();

			navigationService = new NavigationService();
			menuTipoSolicitudViewModel = new MenuTipoSolicitudViewModel();
			BindingContext = menuTipoSolicitudViewModel;
		}
		 
		/// <summary>
		/// Ignores null selections and items that are not MenuModel.
		/// </summary>
		void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var item = e.SelectedItem as MenuModel;
			if (item == null)
				return;

			// TipoSolicitudViewModel opens the form first and sends the type afterwards, so the
			// form's "TipoSolicitudTicket" subscription is there when the type arrives.
			new TipoSolicitudViewModel().TipoTicketCommand.Execute(item.Text);

			// Clearing the selection lets the same kind be tapped again, since ItemSelected only
			// fires on a change; the assignment re-enters this handler with a null item, which the
			// check above returns from.
			menuPrincipal.SelectedItem = null;
		}
	}
}
