using FieldServiceMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TareaPendientePage : ContentPage
	{
        private ListView ListTask;

		public TareaPendientePage ()
		{
			InitializeComponent ();
            // All bindings created in InitializeComponent, including IsBusy for pull-to-refresh,
            // resolve against this view model.
            this.BindingContext = new TareaPendienteViewModel();
        }

        private void InitializeComponent()
        {
            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            ((INameScope)nameScope).RegisterName("taskPending", this);

            Title = "Solicitudes Pendientes";
            BackgroundColor = Color.White;

            var mainLayout = new StackLayout();

            var emptyLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            emptyLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleNotTask", BindingMode.TwoWay));

            emptyLayout.Children.Add(new Image
            {
                Source = ImageSource.FromFile("search.png"),
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 160d
            });

            emptyLayout.Children.Add(new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Text = "No se encontrarón solicitudes pendientes"
            });

            mainLayout.Children.Add(emptyLayout);

            ListTask = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = new Color(0.9254902005195618, 0.9411764740943909, 0.9450980424880981, 1d),
                HasUnevenRows = true,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsPullToRefreshEnabled = true,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            ((INameScope)nameScope).RegisterName("ListTask", ListTask);

            ListTask.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.TwoWay));
            ListTask.SetBinding(ListView.ItemsSourceProperty, new Binding("Items"));
            ListTask.SetBinding(ListView.RefreshCommandProperty, new Binding("RefreshListCommand"));
            ListTask.SetBinding(VisualElement.IsVisibleProperty, new Binding("isVisibleList", BindingMode.TwoWay));

            var templateLoader = new ItemTemplateLoader();
            var itemTemplate = new DataTemplate(templateLoader.LoadDataTemplate);
            templateLoader.parentValues = new object[] { itemTemplate, ListTask, mainLayout, this };
            templateLoader.root = this;
            ListTask.ItemTemplate = itemTemplate;

            mainLayout.Children.Add(ListTask);

            Content = mainLayout;
        }

        private sealed partial class ItemTemplateLoader
        {
            internal object[] parentValues;
            internal TareaPendientePage root;
        }
	}
}
