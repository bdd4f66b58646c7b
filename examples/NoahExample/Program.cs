using System;
using Himsa.Noah.Modules;
using Noah.Integration;

namespace NoahExample
{
    /// <summary>Plays Noah's part with the Noah stand-in, for the patient given on the command line, and drives Noah.Integration as the module does.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: NoahExample.exe FIRST-NAME LAST-NAME [HOME-TELEPHONE]");
                return 2;
            }

            // Noah: the patient is open in a session.
            NoahHost.CurrentPatient = new Himsa.Noah.Modules.Patient { FirstName = args[0], LastName = args[1], HomeTelephone = args.Length > 2 ? args[2] : null };
            NoahHost.CurrentSession = new Session();

            using (var module = new NoahModuleService())
            {
                Console.WriteLine("Launched on a journal entry: " + (module.Connect() != null));

                var patient = module.GetCurrentPatient();
                Console.WriteLine($"Patient: {patient.FirstName} {patient.LastName} {patient.HomeTelephone}");

                module.SetUserData(new[] { "Kim Ng, AuD" });
                Console.WriteLine("User data read back: " + string.Join(", ", module.GetUserData<string[]>()));

                var written = module.CreateJournalEntryForCurrentPatient("Certification submitted", $"{patient.FirstName} {patient.LastName} was submitted for certification.");
                Console.WriteLine("Journal entry written: " + written.Subject);
            }

            // Noah: the user opens the journal entry, and Noah launches the module on it.
            NoahHost.LaunchInfo = new LaunchInfo { ModuleId = NoahHost.ConnectedModuleId, Action = NoahHost.CurrentSession.Actions[0] };

            using (var module = new NoahModuleService())
            {
                var reopened = module.Connect();
                Console.WriteLine($"Reopened journal entry: {reopened.CreatedDate:yyyy-MM-dd HH:mm} | {reopened.Subject} | {reopened.Text}");
            }

            return 0;
        }
    }
}
