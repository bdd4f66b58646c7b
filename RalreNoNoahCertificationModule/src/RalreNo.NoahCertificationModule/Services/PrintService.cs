/*
 * Prints a wizard page by letting the user choose a printer, then rendering an offscreen print
 * view bound to the supplied view model.
 */
using System.Windows;
using System.Windows.Controls;

using Views = RalreNo.NoahCertificationModule.Views;
using ViewModels = RalreNo.NoahCertificationModule.ViewModels;
using Properties = RalreNo.NoahCertificationModule.Properties;

namespace RalreNo.NoahCertificationModule.Services
{
    public class PrintService : IPrintService
    {
        public void PrintWizardPage(ViewModels.ViewModel viewModel)
        {
            PrintDialog printDialog = new PrintDialog();

            // ShowDialog returns null or false on cancel; both skip printing.
            if (printDialog.ShowDialog() ?? false)
            {
                Views.WizardPagePrintView printView = new Views.WizardPagePrintView() { DataContext = viewModel };
                printView.MaxWidth = 720.0;
                printView.MaxHeight = 960.0;
                // The view is never shown on screen, so it must be measured and arranged here
                // before PrintVisual can render it.
                printView.Measure(Size.Empty);
                printView.Arrange(new Rect(printView.DesiredSize));
                printDialog.PrintVisual(printView, Properties.Resources.Label_WizardTitle);
            }
        }
    }
}
