/*
 * Code-behind for a user control that only loads its XAML; its content and bindings are in the
 * markup.
 */
using System.Windows.Controls;

namespace RalreNo.NoahCertificationModule.Views
{
    public partial class WizardPagePrintView : UserControl
    {
        public WizardPagePrintView()
        {
            InitializeComponent();
        }
    }
}
