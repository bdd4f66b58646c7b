/*
 * Code-behind that only loads the XAML; App sets a JournalEntryViewModel as its DataContext.
 */
using System.Windows;

namespace RalreNo.NoahCertificationModule.Views
{
    public partial class JournalEntryWindow : Window
    {
        public JournalEntryWindow()
        {
            InitializeComponent();
        }
    }
}
