/*
 * WPF dialog window whose OkClick handler reports acceptance to the code that opened it with
 * ShowDialog.
 */
using System.Windows;

namespace LocEditor
{
    /// <summary>
    /// Interaction logic for AcceptAgreementDialog.xaml
    /// </summary>
    public partial class AcceptAgreementDialog : Window
    {
        public AcceptAgreementDialog()
        {
            InitializeComponent();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // On a modally shown window, setting this closes it and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
