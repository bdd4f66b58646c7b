/*
 * Tests TpcService against a local HTTP server. The constructor reads the "tpc" configuration
 * section from the test assembly's config and starts TpcServer.Server on the port of its
 * ApiBaseAddress. It then builds the service on that same configuration, so every request reaches
 * that server. Tests assert on what the service returns and on the forms the server recorded. One
 * test answers with a raw HttpListener instead, to send an error id the server does not use.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace PelsaVan.ThirdPartyCertification.Tests
{
    public class TpcServiceTests : IDisposable
    {
        private readonly TpcServer.Server _server;
        private readonly TpcService _service;

        public TpcServiceTests()
        {
            var configuration = ReadConfiguration("tpc");
            _server = new TpcServer.Server(new Uri(configuration.ApiBaseAddress).Port);
            _server.Start();
            _service = new TpcService(configuration);
        }

        public void Dispose()
        {
            _service.Dispose();
            _server.Dispose();
        }

        private static TpcConfiguration ReadConfiguration(string section)
        {
            // Reads the section from the config file that belongs to the test assembly's path, not
            // from the running process's own config, which is what ConfigurationManager.GetSection
            // would read.
            return (TpcConfiguration)ConfigurationManager.OpenExeConfiguration(typeof(TpcServiceTests).Assembly.Location).GetSection(section);
        }

        private static Professional NewProfessional(string lastName = "Ng")
        {
            // Returns a new Professional on every call, so an id issued to one object does not
            // carry into another call.
            return new Professional { FirstName = "Kim", LastName = lastName, BusinessName = "Salem Hearing", Profession = Profession.Audiologist, Telephone = 5035550100 };
        }

        [Fact]
        public async Task GetFccVerbiageAsync_ReturnsTheStatement()
        {
            Assert.StartsWith("I certify that this patient has a hearing loss", await _service.GetFccVerbiageAsync());
        }

        [Fact]
        public async Task GetPelsaVanModelsAsync_ReturnsTheModels()
        {
            var models = (await _service.GetPelsaVanModelsAsync()).ToArray();

            // The ids and texts come from the server's tpc-data.xml, so these assertions follow
            // that file.
            Assert.Equal(new[] { 1, 2 }, models.Select(m => m.ModelId));
            Assert.Equal("CT Web", models[1].ModelName);
            Assert.Equal("Captioned telephone with high-speed internet.", models[1].Description);
            Assert.Equal("http://127.0.0.1/images/ct-web.png", models[1].ImageUrl);
        }

        [Fact]
        public async Task SaveProfessionalAsync_SetsTheIssuedProfAcctId()
        {
            var first = await _service.SaveProfessionalAsync(NewProfessional());
            var second = await _service.SaveProfessionalAsync(NewProfessional());

            // The server counts ids up from 1000 and each test has a new server, so these saves
            // get consecutive ids, 1001 then 1002.
            Assert.True(first.ProfAcctId > 0);
            Assert.Equal(first.ProfAcctId + 1, second.ProfAcctId);
        }

        [Fact]
        public async Task SubmitForCertification_SendsTheCustomerAndReturnsTheConfirmation()
        {
            var customer = new Customer
            {
                FirstName = "Ann", LastName = "Lee", Address = "1 Main St", City = "Salem", State = "OR", Zip = "97301",
                Telephone = 5035550101, Chs = Service.HighSpeedInternet, PelsaVanModel = new PelsaVanModel { ModelId = 2 }
            };
            var professional = NewProfessional();

            // The professional is unsaved here, yet the server rejects an unknown profacctid, so
            // the service is expected to save the professional first and copy the issued id onto
            // the customer.
            var confirmation = await _service.SubmitForCertification(customer, professional);

            // The returned confirmation is the key under which the server stored the posted form,
            // so the fields can be checked as the server received them.
            var received = _server.Customers[confirmation];
            Assert.Equal(professional.ProfAcctId, customer.ProfAcctId);
            // The telephone is posted as plain digits; chs is the posted form of
            // Service.HighSpeedInternet, and modeltypes is the ModelId, both 2 here.
            Assert.Equal(new[] { "Ann", "Lee", "1 Main St", "Salem", "OR", "97301", "5035550101", "2", "2", professional.ProfAcctId.ToString(), "TEST-LICENSE" },
                new[] { "firstname", "lastname", "address", "city", "state", "zip", "telephone", "chs", "modeltypes", "profacctid", "license" }.Select(k => received[k]));

            // Service.Undefined and a model with the default ModelId are expected to leave chs and
            // modeltypes out of the form, so the server's form reads null for them.
            customer.Chs = Service.Undefined;
            customer.PelsaVanModel = new PelsaVanModel();
            received = _server.Customers[await _service.SubmitForCertification(customer, professional)];
            Assert.Null(received["chs"]);
            Assert.Null(received["modeltypes"]);

            // A null model has to be handled like an unset one, without throwing.
            customer.PelsaVanModel = null;
            Assert.Null(_server.Customers[await _service.SubmitForCertification(customer, professional)]["modeltypes"]);
        }

        [Fact]
        public async Task ErrorAnswers_ThrowTpcException()
        {
            // The server counts a blank last name as missing and answers error 100 with actual
            // error 101. The service is expected to report 101 as InternalErrorCode, Unknown as
            // ErrorCode, and the text followed by both ids as the message.
            var missing = await Assert.ThrowsAsync<TpcException>(() => _service.SubmitForCertification(new Customer { FirstName = "Ann", LastName = "", PelsaVanModel = new PelsaVanModel() }, NewProfessional()));
            Assert.Equal(TpcErrorCode.Unknown, missing.ErrorCode);
            Assert.Equal(101, missing.InternalErrorCode);
            Assert.Equal("Required value missing. (100:101)", missing.Message);

            // The version is checked before the page, so a minimum above any real version makes
            // every request answer error 200, which the service has to report as
            // SoftwareUpgradeRequired.
            _server.MinimumVersion = new Version(999, 0);
            var upgrade = await Assert.ThrowsAsync<TpcException>(() => _service.GetFccVerbiageAsync());
            Assert.Equal(TpcErrorCode.SoftwareUpgradeRequired, upgrade.ErrorCode);
        }

        [Fact]
        public async Task ErrorAnswerWithAnUnknownId_HasErrorCodeUndefined()
        {
            // Uses a separate config section; its ApiBaseAddress serves as an HttpListener prefix,
            // so it has to end with a slash.
            var configuration = ReadConfiguration("tpcUnknownError");
            using (var listener = new HttpListener())
            using (var service = new TpcService(configuration))
            {
                listener.Prefixes.Add(configuration.ApiBaseAddress);
                listener.Start();
                // The request is started before the listener waits and is awaited only after the
                // reply is written, so the service reads this hand-written answer.
                var request = service.GetFccVerbiageAsync();
                var context = await listener.GetContextAsync();
                // Error id 345 and no actualerror element: the expected ErrorCode is Undefined,
                // and the message shows 0 for both ids.
                var answer = Encoding.UTF8.GetBytes("<tpc action=\"get_fccverbiage\" status=\"error\"><error id=\"345\">Try later.</error></tpc>");
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();

                var exception = await Assert.ThrowsAsync<TpcException>(() => request);
                Assert.Equal(TpcErrorCode.Undefined, exception.ErrorCode);
                Assert.Equal("Try later. (0:0)", exception.Message);
            }
        }

        [Fact]
        public async Task NullArguments_ThrowArgumentNullException()
        {
            // Each argument is checked on its own, so a default Customer paired with a null
            // professional still throws.
            await Assert.ThrowsAsync<ArgumentNullException>(() => _service.SaveProfessionalAsync(null));
            await Assert.ThrowsAsync<ArgumentNullException>(() => _service.SubmitForCertification(null, NewProfessional()));
            await Assert.ThrowsAsync<ArgumentNullException>(() => _service.SubmitForCertification(new Customer(), null));
        }
    }
}
