/*
 * Lets a view model raise a close request and report whether closing is allowed.
 */
using System;

namespace RalreNo.NoahCertificationModule.ViewModels
{
    public interface IRequestClose
    {
        event EventHandler RequestClose;
        bool AllowClose();
    }
}
