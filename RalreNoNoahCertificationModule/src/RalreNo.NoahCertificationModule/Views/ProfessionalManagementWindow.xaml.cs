/*
 * Code-behind that only loads the XAML; App sets ProfessionalManagementWindowModel as its
 * DataContext.
 */
using System.Windows;

namespace RalreNo.NoahCertificationModule.Views
{
    public partial class ProfessionalManagementWindow : Window
    {
        public ProfessionalManagementWindow()
        {
            InitializeComponent();
        }
    }
}
