/*
 * Shows confirmation, error and warning message boxes for callers that depend on IMessageService.
 * Each single-argument overload supplies a resource title and forwards to its two-argument
 * counterpart, which validates both strings and then shows the box through the application
 * dispatcher, so calls from other threads run on the UI thread and block until the user answers.
 */
using System;
using System.Windows;

using Properties = RalreNo.NoahCertificationModule.Properties;

namespace RalreNo.NoahCertificationModule.Services
{
    public class MessageBoxService : IMessageService
    {
        public bool Confirm(string message)
        {
            return Confirm(message, Properties.Resources.Label_Confirm);
        }

        public bool Confirm(string message, string title)
        {
            // Both message and title must be non-blank; whitespace-only text throws
            // ArgumentException before any box appears.
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException("Value cannot be null or empty.", "message");
            }

            if (string.IsNullOrWhiteSpace(title))
            {
                throw new ArgumentException("Value cannot be null or empty.", "title");
            }

            // Dispatcher.Invoke runs synchronously and returns the MessageBoxResult; only Yes
            // yields true.
            return Application.Current.Dispatcher.Invoke(() => { return MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question); }) == MessageBoxResult.Yes;
        }

        public void ShowError(string message)
        {
            ShowError(message, Properties.Resources.Label_Error);
        }

        public void ShowError(string message, string title)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException("Value cannot be null or empty.", "message");
            }

            if (string.IsNullOrWhiteSpace(title))
            {
                throw new ArgumentException("Value cannot be null or empty.", "title");
            }

            // The result is discarded because an OK-only box has one outcome.
            Application.Current.Dispatcher.Invoke(() => { return MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error); });
        }

        public void ShowWarning(string message)
        {
            ShowWarning(message, Properties.Resources.Label_Warning);
        }

        public void ShowWarning(string message, string title)
        {
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentException("Value cannot be null or empty.", "message");
            }

            if (string.IsNullOrWhiteSpace(title))
            {
                throw new ArgumentException("Value cannot be null or empty.", "title");
            }

            Application.Current.Dispatcher.Invoke(() => { return MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Warning); });
        }
    }
}
