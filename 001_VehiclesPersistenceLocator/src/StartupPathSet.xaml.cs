using System.Windows;

namespace VehiclesPersistenceLocator
{
    /// <summary>
    /// Splash window shown while the collections are being filled
    /// </summary>
    public partial class StartupPathSet : Window
    {
        public StartupPathSet()
        {
            InitializeComponent();
        }

        // The progress message shown
        public string ReportString
        {
            get { return ReportTbk.Text; }
            set { ReportTbk.Text = value; }
        }
    }
}
