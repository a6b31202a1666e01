/*
 * Holds the vehicles of four owners (Franklin, Michael, Trevor and the others), each as a
 * dictionary from a type key to an observable collection, plus one count per owner. The
 * collections are created once with the object and can't be replaced, so bindings to them stay
 * valid and only their contents change, which ObservableCollection reports by itself. The counts
 * are plain numbers set from outside, and nothing here derives them from the collections, so
 * whoever fills a collection must also set its count.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace VehiclesPersistenceLocator
{
    /// <summary>
    /// Each character's vehicles, one collection per type, and their counts shown in the tab headers
    /// </summary>
    public class LocatorHeart : INotifyPropertyChanged
    {
        private int _franklinsVehiclesCount, _michaelsVehiclesCount, _trevorsVehiclesCount, _othersVehiclesCount;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each owner gets its own call, so no two owners share a collection; looking up a key
        /// other than the five set up below throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, ObservableCollection<GtaVirtualVehicle>> FranklinsVehicles { get; } = NewVehiclesCollections();
        public Dictionary<string, ObservableCollection<GtaVirtualVehicle>> MichaelsVehicles { get; } = NewVehiclesCollections();
        public Dictionary<string, ObservableCollection<GtaVirtualVehicle>> TrevorsVehicles { get; } = NewVehiclesCollections();
        public Dictionary<string, ObservableCollection<GtaVirtualVehicle>> OthersVehicles { get; } = NewVehiclesCollections();

        // The counts are set after the headers are bound, so they tell the headers
        public int FranklinsVehiclesCount
        {
            get { return _franklinsVehiclesCount; }
            // The event is raised on every set, even when the value is unchanged, and the name
            // string must match the property for a bound header to refresh.
            set { _franklinsVehiclesCount = value; OnPropertyChanged("FranklinsVehiclesCount"); }
        }

        public int MichaelsVehiclesCount
        {
            get { return _michaelsVehiclesCount; }
            set { _michaelsVehiclesCount = value; OnPropertyChanged("MichaelsVehiclesCount"); }
        }

        public int TrevorsVehiclesCount
        {
            get { return _trevorsVehiclesCount; }
            set { _trevorsVehiclesCount = value; OnPropertyChanged("TrevorsVehiclesCount"); }
        }

        public int OthersVehiclesCount
        {
            get { return _othersVehiclesCount; }
            set { _othersVehiclesCount = value; OnPropertyChanged("OthersVehiclesCount"); }
        }

        private static Dictionary<string, ObservableCollection<GtaVirtualVehicle>> NewVehiclesCollections()
        {
            return new Dictionary<string, ObservableCollection<GtaVirtualVehicle>>
            {
                { "CARS", new ObservableCollection<GtaVirtualVehicle>() },
                { "HELICOPTERS", new ObservableCollection<GtaVirtualVehicle>() },
                { "PLANES", new ObservableCollection<GtaVirtualVehicle>() },
                { "BOATS", new ObservableCollection<GtaVirtualVehicle>() },
                { "TRAILERS", new ObservableCollection<GtaVirtualVehicle>() }
            };
        }

        private void OnPropertyChanged(string p_property_name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p_property_name));
        }
    }
}
