/*
 * Abstracts printing of a wizard page for a given view model.
 */
using ViewModels = RalreNo.NoahCertificationModule.ViewModels;

namespace RalreNo.NoahCertificationModule.Services
{
    public interface IPrintService
    {
        void PrintWizardPage(ViewModels.ViewModel viewModel);
    }
}
