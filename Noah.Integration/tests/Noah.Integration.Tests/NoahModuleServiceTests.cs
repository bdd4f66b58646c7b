/*
 * Exercises NoahModuleService against the static NoahHost state. Each test starts from a reset
 * NoahHost and a new, unconnected service. It sets the host-side fields it needs, calls the
 * service, and then asserts on the result and on what the service wrote back into NoahHost.
 * NoahHost is static, so every test depends on the resets done in the constructor and in Dispose.
 */
using System;
using System.Linq;
using System.Text;
using Himsa.Noah.Modules;
using PelsaVan.ThirdPartyCertification;
using Xunit;

namespace Noah.Integration.Tests
{
    public class NoahModuleServiceTests : IDisposable
    {
        private readonly NoahModuleService _service;

        /// <summary>
        /// Resets first so that a patient, session, launch info or refusal flag left in NoahHost by
        /// an earlier test cannot leak in; xUnit builds a new instance of this class for each test.
        /// </summary>
        public NoahModuleServiceTests()
        {
            NoahHost.Reset();
            this._service = new NoahModuleService();
        }

        public void Dispose()
        {
            this._service.Dispose();
            // Reset also drops any module that NoahHost still holds as connected, so the next test
            // starts with no connection whatever Dispose did.
            NoahHost.Reset();
        }

        /// <summary>
        /// Builds an Action shaped as a launch would hand it back: a fixed description and creation
        /// date, a DataType of the given code with format 100 and extension 0, and the text as
        /// UTF-8 public data.
        /// </summary>
        private static Himsa.Noah.Modules.Action JournalAction(short code, string text = "Sent to TPC.")
        {
            var action = new Himsa.Noah.Modules.Action
            {
                Description = "Certified",
                CreateDate = new DateTime(2026, 1, 2),
                DataType = new DataType { Code = code, Format = 100, FormatExt = 0 }
            };
            action.SetPublicData(Encoding.UTF8.GetBytes(text));
            return action;
        }

        [Fact]
        public void Connect_ReturnsTheJournalEntryThatNoahLaunchedTheModuleOn()
        {
            // With no LaunchInfo set, GetLaunchInfo gives an empty LaunchInfo (ModuleId 0, no
            // Action), and Connect is expected to return null rather than an entry.
            Assert.Null(this._service.Connect());
            Assert.True(this._service.Connected);
            // The id the service connected with is kept so that the later launches name this same
            // module.
            var moduleId = NoahHost.ConnectedModuleId;
            this._service.Dispose();

            // A launch on a code-256 action under the module's own id is expected to become a
            // JournalEntry: Description becomes Subject, the decoded public data becomes Text, and
            // CreateDate becomes CreatedDate.
            NoahHost.LaunchInfo = new LaunchInfo { ModuleId = moduleId, Action = JournalAction(256) };
            using (var service = new NoahModuleService())
            {
                var entry = service.Connect();
                Assert.Equal("Certified", entry.Subject);
                Assert.Equal("Sent to TPC.", entry.Text);
                Assert.Equal(new DateTime(2026, 1, 2), entry.CreatedDate);
            }

            // Non-ASCII letters check that the public data is decoded as UTF-8 and not as ASCII.
            NoahHost.LaunchInfo = new LaunchInfo { ModuleId = moduleId, Action = JournalAction(256, "Zoë Peña was sent to TPC.") };
            using (var service = new NoahModuleService())
            {
                Assert.Equal("Zoë Peña was sent to TPC.", service.Connect().Text);
            }

            // Same launch with data type code 257: Connect is expected to return null, so an
            // action of another type is not taken as a journal entry.
            NoahHost.LaunchInfo = new LaunchInfo { ModuleId = moduleId, Action = JournalAction(257) };
            using (var service = new NoahModuleService())
            {
                Assert.Null(service.Connect());
            }
        }

        [Fact]
        public void Connect_RefusedByNoah_ThrowsNoahConnectionException()
        {
            // Makes NoahHost.Connect answer ERefused, which the service is expected to turn into
            // NoahConnectionException carrying the enum name, while it stays disconnected.
            NoahHost.AcceptsConnection = false;

            var exception = Assert.Throws<NoahConnectionException>(() => this._service.Connect());

            Assert.Equal(ConnectRes.ERefused.ToString(), exception.ErrorCode);
            Assert.False(this._service.Connected);
        }

        [Fact]
        public void GetCurrentPatient_MapsNoahsPatient()
        {
            this._service.Connect();
            // With no CurrentPatient in NoahHost, the mapping is expected to return null instead
            // of throwing.
            Assert.Null(this._service.GetCurrentPatient());

            NoahHost.CurrentPatient = new Himsa.Noah.Modules.Patient
            {
                Address1 = "1 Main St", Address2 = "Apt 2", City = "Salem", Email = "ann@example.org", FirstName = "Ann",
                HomeTelephone = "5035550100", LastName = "Lee", MobileTelephone = "5035550101", PostalCode = "97301",
                Province = "OR", WorkTelephone = "5035550102"
            };
            var patient = this._service.GetCurrentPatient();

            // Every field gets a distinct value, so swapping any two fields in the mapping (home
            // and mobile telephone, say) fails the comparison.
            Assert.Equal(
                new[] { "1 Main St", "Apt 2", "Salem", "ann@example.org", "Ann", "5035550100", "Lee", "5035550101", "97301", "OR", "5035550102" },
                new[] { patient.Address1, patient.Address2, patient.City, patient.Email, patient.FirstName, patient.HomeTelephone, patient.LastName, patient.MobileTelephone, patient.PostalCode, patient.Province, patient.WorkTelephone });
        }

        [Fact]
        public void SelectCurrentPatient_ReturnsThePickedPatient_OrThrowsWhenTheSwitchFails()
        {
            this._service.Connect();

            // With SelectedPatient null, SetPatientByInfo answers ECancelled, which the service is
            // expected to raise as NoahSwitchPatientException with that code.
            var exception = Assert.Throws<NoahSwitchPatientException>(() => this._service.SelectCurrentPatient());
            Assert.Equal(SwitchPatientRes.ECancelled.ToString(), exception.ErrorCode);

            NoahHost.SelectedPatient = new Himsa.Noah.Modules.Patient { FirstName = "Bo" };
            // Once a patient is selected, SetPatientByInfo makes it NoahHost.CurrentPatient, and
            // the service returns it mapped.
            Assert.Equal("Bo", this._service.SelectCurrentPatient().FirstName);
        }

        [Fact]
        public void CreateJournalEntryForCurrentPatient_AddsAnActionToTheOpenSession()
        {
            this._service.Connect();
            // With no open session (CurrentSession null), no action can be added and null is
            // expected back.
            Assert.Null(this._service.CreateJournalEntryForCurrentPatient("Certified", "Sent to TPC."));

            NoahHost.CurrentSession = new Session();
            var entry = this._service.CreateJournalEntryForCurrentPatient("Certified", "Sent to TPC.");

            var action = NoahHost.CurrentSession.Actions.Single();
            Assert.Equal("Certified", entry.Subject);
            Assert.Equal("Certified", action.Description);
            // The written action carries the same code, format and extension triple that
            // JournalAction builds and that Connect accepts as a journal entry.
            Assert.Equal(new short[] { 256, 100, 0 }, new[] { action.DataType.Code, action.DataType.Format, action.DataType.FormatExt });
            // ASCII decoding is enough for plain text; the next write uses non-ASCII letters to
            // check that the text is stored as UTF-8.
            Assert.Equal("Sent to TPC.", Encoding.ASCII.GetString(action.GetPublicData()));

            this._service.CreateJournalEntryForCurrentPatient("Certified", "Zoë Peña was sent to TPC.");
            Assert.Equal("Zoë Peña was sent to TPC.", Encoding.UTF8.GetString(NoahHost.CurrentSession.Actions.Last().GetPublicData()));
        }

        [Fact]
        public void UserData_RoundTripsProfessionals()
        {
            this._service.Connect();
            // Nothing is stored in UserSetupData yet, so GetUserData is expected to give null
            // rather than throw.
            Assert.Null(this._service.GetUserData<Professional[]>());

            // The array goes into NoahHost.UserSetupData as bytes through User.SetSetupData;
            // reading it back must restore the id, the name and the enum value.
            this._service.SetUserData(new[] { new Professional { ProfAcctId = 7, LastName = "Ng", Profession = Profession.Audiologist } });
            var professional = this._service.GetUserData<Professional[]>().Single();

            Assert.Equal(7, professional.ProfAcctId);
            Assert.Equal("Ng", professional.LastName);
            Assert.Equal(Profession.Audiologist, professional.Profession);
        }

        [Fact]
        public void ForceDisconnect_RaisesNoahDisconnected_AndLeavesTheServiceDisconnected()
        {
            var disconnected = false;
            this._service.NoahDisconnected += (s, e) => disconnected = true;
            this._service.Connect();

            // The host only raises the ForceDisconnect notification on the connected ModuleAPI's
            // EventPublisher, so Connected turning false must come from the service's own handler.
            NoahHost.SendForceDisconnect();

            Assert.True(disconnected);
            Assert.False(this._service.Connected);
        }

        [Fact]
        public void CancellingHandlers_MakeNoahsQuestionsAnswerNo()
        {
            this._service.Connect();
            // With no handlers attached, NoahHost calls the ICallbackHandler given at Connect, and
            // the service answers yes to both questions.
            Assert.True(NoahHost.AskAcceptToDisconnect());
            Assert.True(NoahHost.AskCanSwitchPatient());

            // Setting Cancel in either event's arguments turns the matching callback answer to
            // false.
            this._service.NoahDisconnecting += (s, e) => e.Cancel = true;
            this._service.CurrentPatientChanging += (s, e) => e.Cancel = true;

            Assert.False(NoahHost.AskAcceptToDisconnect());
            Assert.False(NoahHost.AskCanSwitchPatient());
        }
    }
}
