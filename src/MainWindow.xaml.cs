using System.Windows;

namespace Agilent.Aria.SQLServerInstallWrapper
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// MainWindow
        /// </summary>
        public MainWindow()
        {
            // The view model is created as the DataContext in the markup and starts on the intro
            // page.
            this.InitializeComponent();
        }
    }
}
