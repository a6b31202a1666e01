using System.Windows.Controls;

namespace VehiclesPersistenceLocator
{
    /// <summary>
    /// Interaction logic for DataView.xaml
    /// </summary>
    public partial class DataView : UserControl
    {
        public DataView()
        {
            InitializeComponent();
        }
    }
}
