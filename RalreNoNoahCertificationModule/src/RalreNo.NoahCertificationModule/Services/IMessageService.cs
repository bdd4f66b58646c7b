/*
 * Dialog calls that App and the view models use: Confirm gives the user's yes or no as a bool, and
 * each call has an overload that takes a title.
 */
namespace RalreNo.NoahCertificationModule.Services
{
    public interface IMessageService
    {
        bool Confirm(string message);

        bool Confirm(string message, string title);

        void ShowError(string message);

        void ShowError(string message, string title);

        void ShowWarning(string message);

        void ShowWarning(string message, string title);
    }
}
