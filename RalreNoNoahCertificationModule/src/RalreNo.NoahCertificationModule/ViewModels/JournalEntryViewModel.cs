namespace RalreNo.NoahCertificationModule.ViewModels {
    using System;
    using Noah.Integration;

    /// <summary>Represents a view model for a journal entry of a patient.</summary>
    public class JournalEntryViewModel : ViewModel {
        /// <summary>The journal entry to present.</summary>
        private readonly JournalEntry _journalEntry;

        /// <summary>Gets the date that the journal entry was created.</summary>
        public DateTime CreatedDate { get { return _journalEntry.CreatedDate; } }

        /// <summary>Gets the name of the patient.</summary>
        public string PatientName { get; }

        /// <summary>Gets the subject line of the journal entry.</summary>
        public string Subject { get { return _journalEntry.Subject; } }

        /// <summary>Gets the text of the journal entry.</summary>
        public string Text { get { return _journalEntry.Text; } }

        /// <summary>Instantiates a new instance of the <see cref="JournalEntryViewModel"/> class.</summary>
        public JournalEntryViewModel(JournalEntry journalEntry, string patientName) {
            // A null entry is rejected here because every other property reads through to it; the
            // values are not copied.
            _journalEntry = journalEntry ?? throw new ArgumentNullException(nameof(journalEntry));
            // The patient name is stored as given and may be null or empty.
            PatientName = patientName;
        }
    }
}
