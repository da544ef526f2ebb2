using System.Windows;

namespace Agilent.Aria.SQLServerInstallWrapper
{
    /// <summary>
    /// Interaction logic for ProgressDialog.xaml
    /// </summary>
    public partial class ProgressDialog : Window
	{
		/// <summary>
		/// ProgressDialog
		/// </summary>
		public ProgressDialog()
		{
			// Shows only an indeterminate bar; InitializeProgressBar opens it modally and closes
			// it when the watch ends.
			this.InitializeComponent();
		}
    }
}
