using System.ComponentModel;

namespace VehiclesPersistenceLocator
{
    /// <summary>
    /// The locator's view of a saved vehicle, built from its save file
    /// </summary>
    public class GtaVirtualVehicle : INotifyPropertyChanged
    {
        private string _name;
        private float _positionX, _positionY, _positionZ;

        public event PropertyChangedEventHandler PropertyChanged;

        public long ID { get; set; }

        // Name and positions change while the lists are bound (renaming, save file changed)
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public float PositionX
        {
            get { return _positionX; }
            set { _positionX = value; OnPropertyChanged("PositionX"); }
        }

        public float PositionY
        {
            get { return _positionY; }
            set { _positionY = value; OnPropertyChanged("PositionY"); }
        }

        public float PositionZ
        {
            get { return _positionZ; }
            set { _positionZ = value; OnPropertyChanged("PositionZ"); }
        }

        public string Location { get; set; }

        public TypeOfVehicle VehicleType { get; set; }

        public string ImageSourcePath { get; set; }

        private void OnPropertyChanged(string p_property_name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p_property_name));
        }
    }
}
