/*
 * Code-behind that only loads the XAML; App sets its DataContext to the wizard model.
 */
using System.Windows;

namespace RalreNo.NoahCertificationModule.Views
{
    public partial class CertificationWizardWindow : Window
    {
        public CertificationWizardWindow()
        {
            InitializeComponent();
        }
    }
}
