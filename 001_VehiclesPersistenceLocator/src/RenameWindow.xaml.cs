using System.Windows;

namespace VehiclesPersistenceLocator
{
    /// <summary>
    /// Interaction logic for RenameWindow.xaml
    /// </summary>
    public partial class RenameWindow : Window
    {
        public RenameWindow()
        {
            InitializeComponent();
            NewNameTbx.Focus();
        }

        // Closes without a DialogResult: ShowDialog then returns false, which is when the caller renames
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
