using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace VehiclesPersistenceLocator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        // Constructor.
        /// <summary>
        /// Constructor.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Event Subscriptions:
            ViewBtnFr.Click += ViewBtnFr_Click;
            ViewBtnMic.Click += ViewBtnMic_Click;
            ViewBtnTr.Click += ViewBtnTr_Click;
            ViewBtnOth.Click += ViewBtnOth_Click;

            Closed += MainWindow_Closed;

            // All four search boxes share one handler, which works out the target view from the
            // selected tab.
            SearchTbxF.PreviewKeyUp += SearchTextBoxes_PreviewKeyUp;
            SearchTbxM.PreviewKeyUp += SearchTextBoxes_PreviewKeyUp;
            SearchTbxT.PreviewKeyUp += SearchTextBoxes_PreviewKeyUp;
            SearchTbxO.PreviewKeyUp += SearchTextBoxes_PreviewKeyUp;

            ClearSearchBtnF.Click += ClearSearchBtn_Click;
            ClearSearchBtnM.Click += ClearSearchBtn_Click;
            ClearSearchBtnT.Click += ClearSearchBtn_Click;
            ClearSearchBtnO.Click += ClearSearchBtn_Click;

            // The jump buttons on every tab share handlers that act on whichever tab is selected.
            CarsLinkBtnF.Click += CarsLinkBtn_Click;
            HelisLinkBtnF.Click += HelisLinkBtn_Click;
            PlanesLinkBtnF.Click += PlanesLinkBtn_Click;
            BoatsLinkBtnF.Click += BoatsLinkBtn_Click;
            TrailersLinkBtnF.Click += TrailersLinkBtn_Click;

            CarsLinkBtnM.Click += CarsLinkBtn_Click;
            HelisLinkBtnM.Click += HelisLinkBtn_Click;
            PlanesLinkBtnM.Click += PlanesLinkBtn_Click;
            BoatsLinkBtnM.Click += BoatsLinkBtn_Click;
            TrailersLinkBtnM.Click += TrailersLinkBtn_Click;

            CarsLinkBtnT.Click += CarsLinkBtn_Click;
            HelisLinkBtnT.Click += HelisLinkBtn_Click;
            PlanesLinkBtnT.Click += PlanesLinkBtn_Click;
            BoatsLinkBtnT.Click += BoatsLinkBtn_Click;
            TrailersLinkBtnT.Click += TrailersLinkBtn_Click;

            CarsLinkBtnO.Click += CarsLinkBtn_Click;
            HelisLinkBtnO.Click += HelisLinkBtn_Click;
            PlanesLinkBtnO.Click += PlanesLinkBtn_Click;
            BoatsLinkBtnO.Click += BoatsLinkBtn_Click;
            TrailersLinkBtnO.Click += TrailersLinkBtn_Click;

            // DataContext.
            App app = (App)Application.Current;
            // All four headers share the same application-level object as their DataContext, so
            // bindings in the headers read from one source.
            FranklinHeader.DataContext  = app.AppLocatorHeart;
            MichaelHeader.DataContext   = app.AppLocatorHeart;
            TrevorHeader.DataContext    = app.AppLocatorHeart;
            OthersHeader.DataContext    = app.AppLocatorHeart;
        }


        // Event handler.
        /// <summary>
        /// Event handler for the "Click" event on the "TrailersLinkBtn" Buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TrailersLinkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Define an Action
            Action<ScrollViewer, DataView> ScrollToTrailersHeader = (_sv, _dv) =>
            {
                // The Trailers group starts below the four groups stacked above it, so its offset
                // is their summed heights. For example, groups of 400, 120, 90 and 60 pixels put
                // Trailers at 670. This relies on DataView stacking the groups in the order Cars,
                // Helis, Planes, Boats, Trailers, and on the panels having been laid out, since
                // ActualHeight is 0 before layout.
                _sv.ScrollToVerticalOffset(_dv.CarsStkp.ActualHeight + _dv.HelisStkp.ActualHeight +
                    _dv.PlanesStkp.ActualHeight + _dv.BoatsStkp.ActualHeight);
            };

            switch (MainTabControl.SelectedIndex)
            {
                case 0: // Franklin's Tab.
                    ScrollToTrailersHeader(FranklinSV, FranklinView);
                    break;
                case 1: // Michael's Tab.
                    ScrollToTrailersHeader(MichaelSV, MichaelView);
                    break;
                case 2: // Trevor's Tab.
                    ScrollToTrailersHeader(TrevorSV, TrevorView);
                    break;
                case 3: // Others' Tab.
                    ScrollToTrailersHeader(OthersSV, OthersView);
                    break;
                default:
                    break;
            }
        }


        // Event handler.
        /// <summary>
        /// Event handler for the "Click" event on the "BoatsLinkBtn" Buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoatsLinkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Define an Action
            Action<ScrollViewer, DataView> ScrollToBoatsHeader = (_sv, _dv) =>
            {
                // The Boats group sits below Cars, Helis and Planes, so its offset is the sum of
                // their rendered heights. For example, 400 + 120 + 90 gives 610.
                _sv.ScrollToVerticalOffset(_dv.CarsStkp.ActualHeight + _dv.HelisStkp.ActualHeight +
                    _dv.PlanesStkp.ActualHeight);
            };

            switch (MainTabControl.SelectedIndex)
            {
                case 0: // Franklin's Tab.
                    ScrollToBoatsHeader(FranklinSV, FranklinView);
                    break;
                case 1: // Michael's Tab.
                    ScrollToBoatsHeader(MichaelSV, MichaelView);
                    break;
                case 2: // Trevor's Tab.
                    ScrollToBoatsHeader(TrevorSV, TrevorView);
                    break;
                case 3: // Others' Tab.
                    ScrollToBoatsHeader(OthersSV, OthersView);
                    break;
                default:
                    break;
            }   
        }


        // Event handler.
        /// <summary>
        /// Event handler for the "Click" event on the "PlanesLinkBtn" Buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlanesLinkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Define an Action
            Action<ScrollViewer, DataView> ScrollToPlanesHeader = (_sv, _dv) =>
            {
                // The Planes group sits below Cars and Helis. For example, Cars at 400 and Helis
                // at 120 put Planes at an offset of 520.
                _sv.ScrollToVerticalOffset(_dv.CarsStkp.ActualHeight + _dv.HelisStkp.ActualHeight);
            };

            switch (MainTabControl.SelectedIndex)
            {
                case 0: // Franklin's Tab.
                    ScrollToPlanesHeader(FranklinSV, FranklinView);
                    break;
                case 1: // Michael's Tab.
                    ScrollToPlanesHeader(MichaelSV, MichaelView);
                    break;
                case 2: // Trevor's Tab.
                    ScrollToPlanesHeader(TrevorSV, TrevorView);
                    break;
                case 3: // Others' Tab.
                    ScrollToPlanesHeader(OthersSV, OthersView);
                    break;
                default:
                    break;
            }   
        }


        // Event handler.
        /// <summary>
        /// Event handler for the "Click" event on the "HelisLinkBtn" Buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HelisLinkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Define an Action
            Action<ScrollViewer, DataView> ScrollToHelisHeader = (_sv, _dv) =>
            {
                // The Helis group follows Cars directly, so the Cars panel height is its whole
                // offset.
                _sv.ScrollToVerticalOffset(_dv.CarsStkp.ActualHeight);
            };


            switch (MainTabControl.SelectedIndex)
            {
                case 0: // Franklin's Tab.
                    ScrollToHelisHeader(FranklinSV, FranklinView);
                    break;
                case 1: // Michael's Tab.
                    ScrollToHelisHeader(MichaelSV, MichaelView);
                    break;
                case 2: // Trevor's Tab.
                    ScrollToHelisHeader(TrevorSV, TrevorView);
                    break;
                case 3: // Others' Tab.
                    ScrollToHelisHeader(OthersSV, OthersView);
                    break;
                default:
                    break;
            }
        }


        // Event handler.
        /// <summary>
        /// Event handler for the "Click" event on the "CarsLinkBtn" Buttons.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CarsLinkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Define an Action
            Action<ScrollViewer> ScrollToCarsHeader = (p_Sv) =>
            {
                // Cars is the first group in the view, so its header is at the very top of the
                // scroll range.
                p_Sv.ScrollToVerticalOffset(0);
            };
            

            switch (MainTabControl.SelectedIndex)
            {
                case 0: // Franklin's Tab.
                    ScrollToCarsHeader(FranklinSV);
                    break;
                case 1: // Michael's Tab.
                    ScrollToCarsHeader(MichaelSV);
                    break;
                case 2: // Trevor's Tab.
                    ScrollToCarsHeader(TrevorSV);
                    break;
                case 3: // Others' Tab.
                    ScrollToCarsHeader(OthersSV);
                    break;
                default:
                    break;
            }
        }


        // Event handler.
        /// <summary>
        /// Event handler for the "Click" event on the "ClearSearchBtn" Buttons,
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearSearchBtn_Click(object sender, RoutedEventArgs e)
        {
            switch (MainTabControl.SelectedIndex)
            {
                case 0: // Franklin's Tab.
                    // Selections are cleared before the text, and focus then returns to the box so
                    // the user can type the next search straight away.
                    ClearSelections(FranklinView);
                    SearchTbxF.Clear();
                    SearchTbxF.Focus();
                    break;

                case 1: // Michael's Tab.
                    ClearSelections(MichaelView);
                    SearchTbxM.Clear();
                    SearchTbxM.Focus();
                    break;
                case 2: // Trevor's Tab.
                    ClearSelections(TrevorView);
                    SearchTbxT.Clear();
                    SearchTbxT.Focus();
                    break;
                case 3: // Others' Tab.
                    ClearSelections(OthersView);
                    SearchTbxO.Clear();
                    SearchTbxO.Focus();
                    break;
                default:
                    break;
            }
        }


        // Event handler.
        /// <summary>
        /// Event handler for the "PreviewKeyUp" event on the unique "Return" key.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SearchTextBoxes_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            bool bAnythingFound = false;
            TextBox searchBox = (TextBox)sender;

            // Based on the pressed key, take action.
            if (e.Key == Key.Return && searchBox.IsFocused)
            {
                // The tab indices 0 to 3 follow the TabItem order in the XAML: Franklin, Michael,
                // Trevor, Others.
                switch (MainTabControl.SelectedIndex)
                {
                    case 0: // Franklin's Tab.
                        PerformSearch(FranklinView, searchBox.Text, out bAnythingFound);
                        if (!bAnythingFound) // if failed...
                        {
                            MessageBox.Show("No Match Found...", "Search Report",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            // The text is cleared after a failed search so that the next search
                            // starts from an empty box.
                            searchBox.Clear();
                        }
                        break;
                    case 1: // Michael's Tab.
                        PerformSearch(MichaelView, searchBox.Text, out bAnythingFound);
                        if (!bAnythingFound) // if failed...
                        {
                            MessageBox.Show("No Match Found...", "Search Report",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            searchBox.Clear();
                        }
                        break;
                    case 2: // Trevor's Tab.
                        PerformSearch(TrevorView, searchBox.Text, out bAnythingFound);
                        if (!bAnythingFound) // if failed...
                        {
                            MessageBox.Show("No Match Found...", "Search Report",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            searchBox.Clear();
                        }
                        break;
                    case 3: // Others' Tab.
                        PerformSearch(OthersView, searchBox.Text, out bAnythingFound);
                        if (!bAnythingFound) // if failed...
                        {
                            MessageBox.Show("No Match Found...", "Search Report",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            searchBox.Clear();
                        }
                        break;
                    default:
                        break;
                }
                
            }
        }


        // Event handler.
        /// <summary>
        /// Event handler for the "Closed" event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Event handler for the ViewButton's "Click" event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewBtnOth_Click(object sender, RoutedEventArgs e)
        {
            // Get handles to the styles to be used.
            Style ListBoxStyle1 = FindResource("ListBoxStyle1") as Style;
            Style ListBoxStyle2 = FindResource("ListBoxStyle2") as Style;

            // Set the "ListBoxes" to the appropriate style.
            OthersView.CarsLbx.Style = (OthersView.CarsLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            OthersView.HelisLbx.Style = (OthersView.HelisLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            OthersView.PlanesLbx.Style = (OthersView.PlanesLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            OthersView.BoatsLbx.Style = (OthersView.BoatsLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            OthersView.TrailersLbx.Style = (OthersView.TrailersLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;

            // Collect some garbage.
            System.GC.Collect();
        }

        /// <summary>
        /// Event handler for the ViewButton's "Click" event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewBtnTr_Click(object sender, RoutedEventArgs e)
        {
            // Get handles to the styles to be used.
            Style ListBoxStyle1 = FindResource("ListBoxStyle1") as Style;
            Style ListBoxStyle2 = FindResource("ListBoxStyle2") as Style;

            // Set the "ListBoxes" to the appropriate style.
            TrevorView.CarsLbx.Style = (TrevorView.CarsLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            TrevorView.HelisLbx.Style = (TrevorView.HelisLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            TrevorView.PlanesLbx.Style = (TrevorView.PlanesLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            TrevorView.BoatsLbx.Style = (TrevorView.BoatsLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            TrevorView.TrailersLbx.Style = (TrevorView.TrailersLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;

            // Collect some garbage.
            System.GC.Collect();
        }

        /// <summary>
        /// Event handler for the ViewButton's "Click" event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewBtnMic_Click(object sender, RoutedEventArgs e)
        {
            // Get handles to the styles to be used.
            Style ListBoxStyle1 = FindResource("ListBoxStyle1") as Style;
            Style ListBoxStyle2 = FindResource("ListBoxStyle2") as Style;

            // Set the "ListBoxes" to the appropriate style.
            MichaelView.CarsLbx.Style = (MichaelView.CarsLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            MichaelView.HelisLbx.Style = (MichaelView.HelisLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            MichaelView.PlanesLbx.Style = (MichaelView.PlanesLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            MichaelView.BoatsLbx.Style = (MichaelView.BoatsLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            MichaelView.TrailersLbx.Style = (MichaelView.TrailersLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;

            // Collect some garbage.
            System.GC.Collect();
        }

        /// <summary>
        /// Event handler for the ViewButton's "Click" event. When clicked, toggles the "ListBoxes"
        /// between two styles.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewBtnFr_Click(object sender, RoutedEventArgs e)
        {
            // Get handles to the styles to be used.
            Style ListBoxStyle1 = FindResource("ListBoxStyle1") as Style;
            Style ListBoxStyle2 = FindResource("ListBoxStyle2") as Style;

            // Set the "ListBoxes" to the appropriate style.
            FranklinView.CarsLbx.Style = (FranklinView.CarsLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            FranklinView.HelisLbx.Style = (FranklinView.HelisLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            FranklinView.PlanesLbx.Style = (FranklinView.PlanesLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            FranklinView.BoatsLbx.Style = (FranklinView.BoatsLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;
            FranklinView.TrailersLbx.Style = (FranklinView.TrailersLbx.Style == ListBoxStyle1) ? ListBoxStyle2 : ListBoxStyle1;

            // Collect some garbage.
            System.GC.Collect();
        }

        /// <summary>
        /// Method to clear all selections made at the "ListBoxes".
        /// </summary>
        /// <param name="p_data_view"></param>
        private void ClearSelections(DataView p_data_view)
        {
            // Deselect all the vehicles in the "ListBoxes".
            if (p_data_view.CarsLbx.SelectionMode == SelectionMode.Multiple)
            {
                p_data_view.CarsLbx.SelectedItems.Clear();
            }
            else
            {
                p_data_view.CarsLbx.SelectedItem = null;
            }

            if (p_data_view.HelisLbx.SelectionMode == SelectionMode.Multiple)
            {
                p_data_view.HelisLbx.SelectedItems.Clear();
            }
            else
            {
                p_data_view.HelisLbx.SelectedItem = null;
            }

            if (p_data_view.PlanesLbx.SelectionMode == SelectionMode.Multiple)
            {
                p_data_view.PlanesLbx.SelectedItems.Clear();
            }
            else
            {
                p_data_view.PlanesLbx.SelectedItem = null;
            }

            if (p_data_view.BoatsLbx.SelectionMode == SelectionMode.Multiple)
            {
                p_data_view.BoatsLbx.SelectedItems.Clear();
            }
            else
            {
                p_data_view.BoatsLbx.SelectedItem = null;
            }

            if (p_data_view.TrailersLbx.SelectionMode == SelectionMode.Multiple)
            {
                p_data_view.TrailersLbx.SelectedItems.Clear();
            }
            else
            {
                p_data_view.TrailersLbx.SelectedItem = null;
            }

            // Initialize the SelectionMode property on the "ListBoxes".
            p_data_view.CarsLbx.SelectionMode = SelectionMode.Single;
            p_data_view.HelisLbx.SelectionMode = SelectionMode.Single;
            p_data_view.PlanesLbx.SelectionMode = SelectionMode.Single;
            p_data_view.BoatsLbx.SelectionMode = SelectionMode.Single;
            p_data_view.TrailersLbx.SelectionMode = SelectionMode.Single;
        }

        /// <summary>
        /// Method to perform vehicle searches from user's input text.
        /// <para>Sets the <paramref name="p_anything_found"/> parameter to <see langword="true"/> if any
        /// match is found at the program's database. Otherwise to <see langword="false"/>.</para>
        /// </summary>
        /// <param name="p_data_view"></param>
        /// <param name="p_search_text"></param>
        /// <param name="p_anything_found"></param>
        private void PerformSearch(DataView p_data_view, string p_search_text, out bool p_anything_found)
        {
            // Check whether found or not.
            p_anything_found = false;

            // Used to collect the matches when there are several.
            System.Collections.Generic.List<GtaVirtualVehicle> matchesFound = null;

            // Get handles to the "ObservableCollection" behind each "ListBox".
            System.Collections.ObjectModel.ObservableCollection<GtaVirtualVehicle> carsVariants =
                (System.Collections.ObjectModel.ObservableCollection<GtaVirtualVehicle>)p_data_view.CarsLbx.ItemsSource;

            System.Collections.ObjectModel.ObservableCollection<GtaVirtualVehicle> helisVariants =
                (System.Collections.ObjectModel.ObservableCollection<GtaVirtualVehicle>)p_data_view.HelisLbx.ItemsSource;

            System.Collections.ObjectModel.ObservableCollection<GtaVirtualVehicle> planesVariants =
                (System.Collections.ObjectModel.ObservableCollection<GtaVirtualVehicle>)p_data_view.PlanesLbx.ItemsSource;

            System.Collections.ObjectModel.ObservableCollection<GtaVirtualVehicle> boatsVariants =
                (System.Collections.ObjectModel.ObservableCollection<GtaVirtualVehicle>)p_data_view.BoatsLbx.ItemsSource;

            System.Collections.ObjectModel.ObservableCollection<GtaVirtualVehicle> trailersVariants =
                (System.Collections.ObjectModel.ObservableCollection<GtaVirtualVehicle>)p_data_view.TrailersLbx.ItemsSource;


            // Build the collections of vehicles that satisfy the search text within each "ListBox".
            var carsFoundQ = carsVariants.Where(g =>
                g.Name.StartsWith(p_search_text, System.StringComparison.CurrentCultureIgnoreCase));

            var helisFoundQ = helisVariants.Where(g =>
                g.Name.StartsWith(p_search_text, System.StringComparison.CurrentCultureIgnoreCase));

            var planesFoundQ = planesVariants.Where(g =>
                g.Name.StartsWith(p_search_text, System.StringComparison.CurrentCultureIgnoreCase));

            var boatsFoundQ = boatsVariants.Where(g =>
                g.Name.StartsWith(p_search_text, System.StringComparison.CurrentCultureIgnoreCase));

            var trailersFoundQ = trailersVariants.Where(g =>
                g.Name.StartsWith(p_search_text, System.StringComparison.CurrentCultureIgnoreCase));


            // Behind Cars ListBox.
            if (carsFoundQ.Any()) // Any match was found ???
            {
                // The list is recreated for each group, so matches from one group never leak into
                // the reordering of another.
                matchesFound = new System.Collections.Generic.List<GtaVirtualVehicle>();

                // Found matches but only one...
                if (carsFoundQ.Count() == 1)
                {
                    foreach (GtaVirtualVehicle item in p_data_view.CarsLbx.Items)
                    {
                        // Contains runs the deferred query again for every item, so the cost grows
                        // with the square of the group size. The result stays consistent because
                        // names do not change during the loop.
                        if (carsFoundQ.Contains(item))
                        {
                            p_data_view.CarsLbx.SelectedItem = item;  // Select it
                            p_data_view.CarsLbx.ScrollIntoView(item); // Scroll it into view.
                        }
                    }
                }
                else // Found more than one vehicle as a match.
                {
                    // Multiple mode is needed so that SelectedItems can hold every match.
                    // ClearSelections later puts the mode back to Single.
                    p_data_view.CarsLbx.SelectionMode = SelectionMode.Multiple;
                    // Any earlier selection is dropped, so only the current matches stay
                    // highlighted.
                    p_data_view.CarsLbx.SelectedItems.Clear();

                    // For each "id" find the item that satisfy.
                    foreach (GtaVirtualVehicle item in p_data_view.CarsLbx.Items)
                    {
                        if (carsFoundQ.Contains(item))
                        {
                            p_data_view.CarsLbx.SelectedItems.Add(item); // Select it
                            matchesFound.Add(item);
                        }
                    }

                    // Now... Put'em together.
                    for (int i = 0; i < matchesFound.Count; i++)
                    {
                        // Each match is moved to position i in the order it was collected. Earlier
                        // matches are already at positions below i, so a later move never
                        // displaces them. For example, matches at 3 and 7 become 0 and 1, and the
                        // rest keep their relative order. The moves happen after the foreach so
                        // that Items is not changed while it is being enumerated.
                        carsVariants.Move(carsVariants.IndexOf(matchesFound[i]), i);
                    }

                    // Scroll into view.
                    p_data_view.CarsLbx.ScrollIntoView(p_data_view.CarsLbx.Items[0]); // Scroll first item into view.
                    matchesFound = null;
                }
                                                                            
                // The flag is set once any group has a match, even if every other group is empty.
                p_anything_found = true;
            }


            // Behind Helis ListBox.
            if (helisFoundQ.Any()) // Any match was found ???
            {
                matchesFound = new System.Collections.Generic.List<GtaVirtualVehicle>();

                // Found matches but only one...
                if (helisFoundQ.Count() == 1)
                {
                    foreach (GtaVirtualVehicle item in p_data_view.HelisLbx.Items)
                    {
                        if (helisFoundQ.Contains(item))
                        {
                            p_data_view.HelisLbx.SelectedItem = item;  // Select it
                            p_data_view.HelisLbx.ScrollIntoView(item); // Scroll it into view.
                        }
                    }
                }
                else // Found more than one vehicle as a match.
                {
                    p_data_view.HelisLbx.SelectionMode = SelectionMode.Multiple;
                    p_data_view.HelisLbx.SelectedItems.Clear();

                    // For each "id" find the item that satisfy.
                    foreach (GtaVirtualVehicle item in p_data_view.HelisLbx.Items)
                    {
                        if (helisFoundQ.Contains(item))
                        {
                            p_data_view.HelisLbx.SelectedItems.Add(item); // Select it
                            matchesFound.Add(item);
                        }
                    }

                    // Now... Put'em together.
                    for (int i = 0; i < matchesFound.Count; i++)
                    {
                        // The same gathering step as for Cars, moving the matched helis to the top
                        // in their existing order.
                        helisVariants.Move(helisVariants.IndexOf(matchesFound[i]), i);
                    }

                    // Scroll into view.
                    p_data_view.HelisLbx.ScrollIntoView(p_data_view.HelisLbx.Items[0]); // Scroll first item into view.
                    matchesFound = null;
                }

                p_anything_found = true;
            }


            // Behind Planes ListBox.
            if (planesFoundQ.Any()) // Any match was found ???
            {
                matchesFound = new System.Collections.Generic.List<GtaVirtualVehicle>();

                // Found matches but only one...
                if (planesFoundQ.Count() == 1)
                {
                    foreach (GtaVirtualVehicle item in p_data_view.PlanesLbx.Items)
                    {
                        if (planesFoundQ.Contains(item))
                        {
                            p_data_view.PlanesLbx.SelectedItem = item;  // Select it
                            p_data_view.PlanesLbx.ScrollIntoView(item); // Scroll it into view.
                        }
                    }
                }
                else // Found more than one vehicle as a match.
                {
                    p_data_view.PlanesLbx.SelectionMode = SelectionMode.Multiple;
                    p_data_view.PlanesLbx.SelectedItems.Clear();

                    // For each "id" find the item that satisfy.
                    foreach (GtaVirtualVehicle item in p_data_view.PlanesLbx.Items)
                    {
                        if (planesFoundQ.Contains(item))
                        {
                            p_data_view.PlanesLbx.SelectedItems.Add(item); // Select it
                            matchesFound.Add(item);
                        }
                    }

                    // Now... Put'em together.
                    for (int i = 0; i < matchesFound.Count; i++)
                    {
                        // The same gathering step, moving the matched planes to the top in their
                        // existing order.
                        planesVariants.Move(planesVariants.IndexOf(matchesFound[i]), i);
                    }

                    // Scroll into view.
                    p_data_view.PlanesLbx.ScrollIntoView(p_data_view.PlanesLbx.Items[0]); // Scroll first item into view.
                    matchesFound = null;
                }

                p_anything_found = true;
            }


            // Behind Boats ListBox.
            if (boatsFoundQ.Any()) // Any match was found ???
            {
                matchesFound = new System.Collections.Generic.List<GtaVirtualVehicle>();

                // Found matches but only one...
                if (boatsFoundQ.Count() == 1)
                {
                    foreach (GtaVirtualVehicle item in p_data_view.BoatsLbx.Items)
                    {
                        if (boatsFoundQ.Contains(item))
                        {
                            p_data_view.BoatsLbx.SelectedItem = item;  // Select it
                            p_data_view.BoatsLbx.ScrollIntoView(item); // Scroll it into view.
                        }
                    }
                }
                else // Found more than one vehicle as a match.
                {
                    p_data_view.BoatsLbx.SelectionMode = SelectionMode.Multiple;
                    p_data_view.BoatsLbx.SelectedItems.Clear();

                    // For each "id" find the item that satisfy.
                    foreach (GtaVirtualVehicle item in p_data_view.BoatsLbx.Items)
                    {
                        if (boatsFoundQ.Contains(item))
                        {
                            p_data_view.BoatsLbx.SelectedItems.Add(item); // Select it
                            matchesFound.Add(item);
                        }
                    }

                    // Now... Put'em together.
                    for (int i = 0; i < matchesFound.Count; i++)
                    {
                        // The same gathering step, moving the matched boats to the top in their
                        // existing order.
                        boatsVariants.Move(boatsVariants.IndexOf(matchesFound[i]), i);
                    }

                    // Scroll into view.
                    p_data_view.BoatsLbx.ScrollIntoView(p_data_view.BoatsLbx.Items[0]); // Scroll first item into view.
                    matchesFound = null;
                }

                p_anything_found = true;
            }


            // Behind Trailers ListBox.
            if (trailersFoundQ.Any()) // Any match was found ???
            {
                matchesFound = new System.Collections.Generic.List<GtaVirtualVehicle>();

                // Found matches but only one...
                if (trailersFoundQ.Count() == 1)
                {
                    foreach (GtaVirtualVehicle item in p_data_view.TrailersLbx.Items)
                    {
                        if (trailersFoundQ.Contains(item))
                        {
                            p_data_view.TrailersLbx.SelectedItem = item;  // Select it
                            p_data_view.TrailersLbx.ScrollIntoView(item); // Scroll it into view.
                        }
                    }
                }
                else // Found more than one vehicle as a match.
                {
                    p_data_view.TrailersLbx.SelectionMode = SelectionMode.Multiple;
                    p_data_view.TrailersLbx.SelectedItems.Clear();

                    // For each "id" find the item that satisfy.
                    foreach (GtaVirtualVehicle item in p_data_view.TrailersLbx.Items)
                    {
                        if (trailersFoundQ.Contains(item))
                        {
                            p_data_view.TrailersLbx.SelectedItems.Add(item); // Select it
                            matchesFound.Add(item);
                        }
                    }

                    // Now... Put'em together.
                    for (int i = 0; i < matchesFound.Count; i++)
                    {
                        // The same gathering step, moving the matched trailers to the top in their
                        // existing order.
                        trailersVariants.Move(trailersVariants.IndexOf(matchesFound[i]), i);
                    }

                    // Scroll into view.
                    p_data_view.TrailersLbx.ScrollIntoView(p_data_view.TrailersLbx.Items[0]); // Scroll first item into view.
                    matchesFound = null;
                }

                p_anything_found = true;
            }



            // Empty the containers and tell the "GarbageCollector" to release the memory.
            carsVariants = null;
            helisVariants = null;
            planesVariants = null;
            boatsVariants = null;
            trailersVariants = null;


            // Collect some garbage.
            System.GC.Collect();
        }

    }
}
