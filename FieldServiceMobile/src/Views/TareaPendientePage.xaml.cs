/*
 * Builds, entirely in code, a Xamarin.Forms page that lists pending tickets from
 * TareaPendienteViewModel. The constructor builds the view tree first and then sets the view model
 * as binding context, so the bindings created during construction resolve against it from then on.
 * The list draws one card per item through a DataTemplate whose factory calls CreateTaskCell
 * whenever the ListView needs a new cell. Inside a card, labels and visibility flags bind to the
 * item, while buttons bind their command to the page's view model and pass the card's item as the
 * parameter. An empty-state image and message and the list each have their own visibility binding
 * on the view model.
 */
using FieldServiceMobile.Views;
using Microsoft.AppCenter.Analytics;
using XLabs.Enums;
using XLabs.Forms.Controls;
using ImageButton = XLabs.Forms.Controls.ImageButton;
using FieldServiceMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace FieldServiceMobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TareaPendientePage : ContentPage
	{
        /// <summary>
        /// Registered in the name scope as "ListTask" and handed to the template loader. It holds
        /// the list once InitializeComponent has run.
        /// </summary>
        private ListView ListTask;
        /// <summary>
        /// Set to the page itself in InitializeComponent. CreateCommandButton uses it as a binding
        /// source, so it must be assigned before any card is built.
        /// </summary>
        private TareaPendientePage taskPending;

		public TareaPendientePage ()
		{
			InitializeComponent ();
            // The bindings created in InitializeComponent have no source of their own, so they
            // resolve against this view model once it becomes the page's binding context.
            this.BindingContext = new TareaPendienteViewModel();
            // Replaces the "Solicitudes Pendientes" title assigned inside InitializeComponent, so
            // "< Tickets" is the title the page shows.
            this.Title = "< Tickets";
            // Sends an App Center analytics event each time the page is constructed. The event
            // name keeps its trailing space.
            Analytics.TrackEvent("TareaPendientePage ");
        }

        /// <summary>
        /// Builds the view tree and stores the page in taskPending, which every card's buttons
        /// later use as their binding source. IsRefreshing binds two-way to IsBusy: a pull gesture
        /// sets IsBusy and runs RefreshListCommand, and setting IsBusy back to false ends the
        /// spinner. The template factory is only called when the list creates a cell, which is why
        /// assigning the loader's root after constructing the DataTemplate still works. With
        /// RecycleElement caching, cells are reused and rebound to new items instead of being
        /// rebuilt.
        /// </summary>
        private void InitializeComponent()
        {
            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            ((INameScope)nameScope).RegisterName("taskPending", this);
            taskPending = this;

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
                BackgroundColor = Color.FromHex("#ECF0F1"),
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

        /// <summary>
        /// Builds one ticket card. The returned ViewCell gets the list item as its binding context,
        /// and the Frame and every nested grid inherit it. Plain paths therefore read properties of
        /// that item: "ActivoLicencia.Categoria" goes from the item to its ActivoLicencia and then
        /// to Categoria.
        /// </summary>
        private ViewCell CreateTaskCell()
        {
            // Computed once per card and shared by the smaller labels. Captions use a fixed size
            // of 14 instead.
            double smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            var gridTask = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The six rows have fixed heights: header 61, asset name 25, body 125, buttons 31, a
            // 1-unit separator and actions 51. Together that is 294 units inside the frame. Fixed
            // rows do not grow to fit their content, so larger content needs its height changed
            // here.
            gridTask.RowDefinitions.Add(new RowDefinition { Height = new GridLength(61) });
            gridTask.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            gridTask.RowDefinitions.Add(new RowDefinition { Height = new GridLength(125) });
            gridTask.RowDefinitions.Add(new RowDefinition { Height = new GridLength(31) });
            gridTask.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            gridTask.RowDefinitions.Add(new RowDefinition { Height = new GridLength(51) });
            gridTask.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Header: icon, classification, category and priority
            var headerGrid = new Grid { Padding = new Thickness(4) };
            // The columns are 50 for the icon, an auto-sized column for text, and the remainder. A
            // ColumnDefinition with no width defaults to star.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition());
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // No command is bound to this icon.
            headerGrid.Children.Add(new ImageButton
            {
                BackgroundColor = Color.Transparent,
                Orientation = ImageOrientation.ImageToLeft,
                Source = ImageSource.FromFile("task.png")
            }, 0, 0);

            var classificationLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14
            };
            // A dynamic resource follows later changes to the "ColorDRARIRA" entry. A static
            // colour would be fixed when the card is built.
            classificationLabel.SetDynamicResource(Label.TextColorProperty, "ColorDRARIRA");
            classificationLabel.SetBinding(VisualElement.BackgroundColorProperty, "Transparent");
            classificationLabel.SetBinding(Label.TextProperty, "TicketClasificacion");
            headerGrid.Children.Add(classificationLabel, 1, 0);

            // The grid has two star rows, but both labels go into the second one, so the first
            // stays empty and the labels sit in the lower half of the header.
            var categoryGrid = new Grid { Padding = new Thickness(4) };
            categoryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            categoryGrid.ColumnDefinitions.Add(new ColumnDefinition());
            categoryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            categoryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var categoryLabel = new Label
            {
                FontSize = smallSize,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            categoryLabel.SetBinding(Label.TextProperty, "ActivoLicencia.Categoria");
            categoryGrid.Children.Add(categoryLabel, 0, 1);

            var priorityLabel = new Label
            {
                FontSize = smallSize,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            priorityLabel.SetBinding(Label.TextProperty, "IdPrioridad");
            categoryGrid.Children.Add(priorityLabel, 1, 1);

            headerGrid.Children.Add(categoryGrid, 1, 0);
            gridTask.Children.Add(headerGrid, 0, 0);

            // The second card row holds the asset or licence name. Its margins match the frame's.
            var assetLabel = new Label
            {
                FontSize = smallSize,
                Margin = new Thickness(6, 4, 6, 4),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            assetLabel.SetBinding(Label.TextProperty, "ActivoLicencia.NombreActivoLicencia");
            gridTask.Children.Add(assetLabel, 0, 1);

            // Body: status and ticket data
            var bodyGrid = new Grid { Padding = new Thickness(4) };
            // The columns are 70 for the status, a 3-unit strip for the coloured bar, and then two
            // star columns that share the rest.
            bodyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
            bodyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3) });
            bodyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            bodyGrid.ColumnDefinitions.Add(new ColumnDefinition());
            bodyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var statusGrid = new Grid { VerticalOptions = LayoutOptions.CenterAndExpand };
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            statusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            statusGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // The file name is bound on the image source object itself, from the item's
            // EstadoImagen.
            var statusSource = new FileImageSource();
            statusSource.SetBinding(FileImageSource.FileProperty, "EstadoImagen");
            statusGrid.Children.Add(new Image
            {
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent,
                Source = statusSource
            }, 0, 0);

            var statusLabel = new Label { FontSize = 10 };
            statusLabel.SetBinding(Label.TextProperty, "Estado");
            statusLabel.SetDynamicResource(Label.TextColorProperty, "ColorDRARIRA");
            statusGrid.Children.Add(statusLabel, 0, 1);

            bodyGrid.Children.Add(statusGrid, 0, 0);

            // Laid out in the 3-unit column and stretched vertically, the bar shows the item's
            // ColorEstado as a stripe beside the status.
            var statusBar = new BoxView
            {
                WidthRequest = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            statusBar.SetBinding(VisualElement.BackgroundColorProperty, "ColorEstado");
            bodyGrid.Children.Add(statusBar, 1, 0);

            var dataGrid = new Grid { Padding = new Thickness(4) };
            // Captions get 65 units and values a fixed 250. The five equal star rows below hold
            // one caption/value pair each.
            dataGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
            dataGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(250) });
            for (int i = 0; i < 5; i++)
                dataGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            dataGrid.Children.Add(CreateCaptionLabel("Código:"), 0, 0);
            dataGrid.Children.Add(CreateValueLabel("CodigoTicket", smallSize), 1, 0);
            dataGrid.Children.Add(CreateCaptionLabel("Fecha Incio: "), 0, 1);
            // The paths startConvert and endConvert are bound as they stand, so any date
            // formatting comes from the item's properties and not from this page.
            dataGrid.Children.Add(CreateValueLabel("startConvert", smallSize), 1, 1);
            dataGrid.Children.Add(CreateCaptionLabel("Fecha Fin: "), 0, 2);
            dataGrid.Children.Add(CreateValueLabel("endConvert", smallSize), 1, 2);
            dataGrid.Children.Add(CreateCaptionLabel("Estación: "), 0, 3);
            dataGrid.Children.Add(CreateValueLabel("Sede.NombreSede", smallSize), 1, 3);
            dataGrid.Children.Add(CreateCaptionLabel("Regional: "), 0, 4);
            dataGrid.Children.Add(CreateValueLabel("Sede.Zona", smallSize), 1, 4);

            bodyGrid.Children.Add(dataGrid, 2, 0);
            gridTask.Children.Add(bodyGrid, 0, 2);

            // Description and details buttons
            var viewStack = new StackLayout { BackgroundColor = Color.Transparent };
            var viewGrid = new Grid();
            viewGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            viewGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            viewGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Both buttons run page-level commands and pass the card's item, which lets the view
            // model tell which ticket was tapped.
            var viewTaskButton = CreateCommandButton("BindingContext.ViewTaskCommand", gridTask, "VerDetalle1.png", "Ver descripción", 8);
            viewTaskButton.HeightRequest = 30;
            viewTaskButton.WidthRequest = 150;
            viewTaskButton.HorizontalOptions = LayoutOptions.StartAndExpand;
            viewTaskButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            Grid.SetColumn(viewTaskButton, 0);
            viewGrid.Children.Add(viewTaskButton);

            var detailsButton = CreateCommandButton("BindingContext.ViewDetailsTicketCommand", gridTask, "ver1.png", "Detalles", 8);
            detailsButton.HeightRequest = 30;
            detailsButton.WidthRequest = 150;
            detailsButton.HorizontalOptions = LayoutOptions.StartAndExpand;
            detailsButton.VerticalOptions = LayoutOptions.CenterAndExpand;
            Grid.SetColumn(detailsButton, 1);
            viewGrid.Children.Add(detailsButton);

            viewStack.Children.Add(viewGrid);
            gridTask.Children.Add(viewStack, 0, 3);

            // The 1-unit row holds a BoxView in the list's background colour. It acts as a divider
            // between the view buttons and the actions.
            gridTask.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#ECF0F1") }, 0, 4);

            // Task actions
            var actionGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(0)
            };
            // The columns are star, 110 and star, so the impediment button sits centred between
            // start and solve.
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(110) });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Each action's visibility comes from a flag on the item (IsVisibleStarTask,
            // IsVisibleImpedimentTask, IsVisibleSolveTask), so a card shows only the actions its
            // item enables. A hidden button leaves its column empty.
            var startButton = CreateCommandButton("BindingContext.StartTaskCommand", gridTask, "go1.png", "Iniciar", 7);
            startButton.HeightRequest = 25;
            startButton.WidthRequest = 25;
            startButton.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleStarTask");
            actionGrid.Children.Add(startButton, 0, 0);

            var impedimentButton = CreateCommandButton("BindingContext.CreateImpedimentCommand", gridTask, "NewImpedimento1.png", "Impedimento", 7);
            impedimentButton.HeightRequest = 25;
            impedimentButton.WidthRequest = 25;
            impedimentButton.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleImpedimentTask");
            actionGrid.Children.Add(impedimentButton, 1, 0);

            var solveButton = CreateCommandButton("BindingContext.SolveTaskCommand", gridTask, "ResolverSolicitud1.png", "Resolver", 7);
            solveButton.HeightRequest = 30;
            solveButton.WidthRequest = 30;
            solveButton.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleSolveTask");
            actionGrid.Children.Add(solveButton, 2, 0);

            gridTask.Children.Add(actionGrid, 0, 5);

            // The frame has zero padding, so the grid's fixed rows set the inner layout. Its
            // margin spaces the cards apart on the grey list background.
            return new ViewCell
            {
                View = new Frame
                {
                    BackgroundColor = Color.White,
                    HasShadow = true,
                    Margin = new Thickness(6, 4, 6, 4),
                    Padding = new Thickness(0),
                    Content = gridTask
                }
            };
        }

        /// <summary>
        /// Builds a bold fixed-size caption. Its colour comes from the dynamic resource
        /// "GrisDRARIRA", like the value labels beside it.
        /// </summary>
        private static Label CreateCaptionLabel(string text)
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = text,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            label.SetDynamicResource(Label.TextColorProperty, "GrisDRARIRA");
            return label;
        }

        /// <summary>
        /// Text follows the given path on the card's item. The caller passes the font size so that
        /// values match the card's other small labels.
        /// </summary>
        private static Label CreateValueLabel(string path, double fontSize)
        {
            var label = new Label
            {
                FontSize = fontSize,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            label.SetDynamicResource(Label.TextColorProperty, "GrisDRARIRA");
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// Builds an image button whose command and parameter come from different sources. The
        /// command path is resolved against the page (taskPending), so
        /// "BindingContext.StartTaskCommand" reaches the view model's command and not a property of
        /// the list item. taskPending must already be set when this runs.
        /// </summary>
        private ImageButton CreateCommandButton(string commandPath, View parameterSource, string image, string text, double fontSize)
        {
            var button = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                FontSize = fontSize,
                Orientation = ImageOrientation.ImageToLeft,
                Source = ImageSource.FromFile(image),
                Text = text
            };
            button.SetBinding(Button.CommandProperty, new Binding(commandPath, source: taskPending));
            // The parameter is parameterSource's BindingContext, which for a card is its item.
            // Because it is bound and not read once, a recycled cell passes its new item after
            // rebinding.
            button.SetBinding(Button.CommandParameterProperty, new Binding("BindingContext", source: parameterSource));
            return button;
        }

        private sealed partial class ItemTemplateLoader
        {
            /// <summary>
            /// InitializeComponent sets this to the template, the list, the main layout and the
            /// page.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// Must be set before the ListView first asks the template for a cell, because the
            /// factory dereferences it.
            /// </summary>
            internal TareaPendientePage root;

            /// <summary>
            /// The DataTemplate calls this each time a cell is needed, and it returns a newly built
            /// card every time.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateTaskCell();
        }
	}
}
