/*
 * Pairs a non-null ActionCommand with a label, so one object supplies both a button's command and
 * its caption; the label may be null.
 */
using System;
using RalreNo.NoahCertificationModule.Commands;

namespace RalreNo.NoahCertificationModule.ViewModels
{
    public class ActionCommandViewModel : ViewModel
    {
        public ActionCommand Command { get; }

        public string DisplayName { get; }

        public ActionCommandViewModel(ActionCommand command, string displayName)
        {
            Command = command ?? throw new ArgumentNullException(nameof(command));
            DisplayName = displayName;
        }
    }
}
