/*
 * Immutable journal entry holding a subject, body text and creation time; only this assembly can
 * create one, and construction rejects a blank subject or text.
 */
namespace Noah.Integration
{
    using System;

    public class JournalEntry
    {
        public DateTime CreatedDate { get; }
        public string Subject { get; }
        public string Text { get; }

        /// <summary>
        /// A whitespace-only subject or text counts as blank and throws; the created date is stored
        /// without any check.
        /// </summary>
        internal JournalEntry(string subject, string text, DateTime createdDate)
        {
            if (string.IsNullOrWhiteSpace(subject))
            {
                throw new ArgumentException("Value cannot be null or empty.", nameof(subject));
            }

            if (string.IsNullOrWhiteSpace(text))
            {
                throw new ArgumentException("Value cannot be null or empty.", nameof(text));
            }

            this.CreatedDate = createdDate;
            this.Subject = subject;
            this.Text = text;
        }
    }
}
