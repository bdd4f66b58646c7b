/*
 * Sends form-encoded POSTs to the certification API over one HttpClient built from a base address,
 * and deserializes each XML reply into the matching response type. Every request carries the
 * license and the entry assembly's three-part version. Saving and submitting add fields read by
 * reflection from the parameter interfaces. SubmitForCertification first saves the professional,
 * copies the returned account ID onto the customer, then posts the customer. A reply with error
 * status is thrown as TpcException, a non-success HTTP code throws from EnsureSuccessStatusCode,
 * and disposing releases the HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace PelsaVan.ThirdPartyCertification
{
    public class TpcService : ITpcService
    {
        private readonly HttpClient _apiClient;
        private readonly string _apiBaseAddress;
        private readonly string _apiLicense;
        private readonly string _applicationVersion;
        private bool _disposed = false;
        
        public TpcService() : this("https://certification.example/1.0/", "YOUR-API-LICENSE")
        {
            Trace.TraceInformation("Connecting to PelsaVan TPC PROD.");
        }

        /// <summary>
        /// A null configuration makes both values null, so the private constructor throws
        /// ArgumentException for apiBaseAddress instead of a NullReferenceException.
        /// </summary>
        public TpcService(TpcConfiguration configuration) : this(configuration?.ApiBaseAddress, configuration?.ApiLicense)
        {
        }

        private TpcService(string apiBaseAddress, string apiLicense)
        {
            // Whitespace-only values are rejected as well as null and empty ones.
            if (string.IsNullOrWhiteSpace(apiBaseAddress))
                throw new ArgumentException("Value cannot be null or empty.", nameof(apiBaseAddress));

            if (string.IsNullOrWhiteSpace(apiLicense))
                throw new ArgumentException("Value cannot be null or empty.", nameof(apiLicense));

            _apiBaseAddress = apiBaseAddress;
            _apiLicense = apiLicense;

            _apiClient = CreateApiClient(_apiBaseAddress);
            _applicationVersion = Assembly.GetEntryAssembly().GetName().Version.ToString(3);
        }

        public async Task<string> GetFccVerbiageAsync()
        {
            Trace.WriteLine("Getting FCC Verbiage...");

            var content = new FormUrlEncodedContent(CreateCommonPostParameters());
            var response = await PostAsync<FccVerbiageResponse>("get_fccverbiage.aspx", content);

            Trace.WriteLine("Getting FCC Verbiage... Complete.");
            return response.FccVerbiage;
        }

        public async Task<IEnumerable<PelsaVanModel>> GetPelsaVanModelsAsync()
        {
            Trace.WriteLine("Getting PelsaVan Models...");

            var content = new FormUrlEncodedContent(CreateCommonPostParameters());
            var response = await PostAsync<PelsaVanModelsResponse>("get_models.aspx", content);

            Trace.WriteLine("Getting PelsaVan Models... Complete.");
            // Can be null when the reply has no models element, because the serializer then leaves
            // the array unset.
            return response.PelsaVanModels;
        }

        public async Task<Professional> SaveProfessionalAsync(Professional professional)
        {
            Trace.WriteLine(string.Format("Saving Professional {0}...", professional?.ProfAcctId));

            if (professional == null)
                throw new ArgumentNullException(nameof(professional));

            // Reflection runs over IProfessionalParameters, so ProfAcctId is not posted and
            // Profession goes out as its integer.
            var content = new FormUrlEncodedContent(CreatePostParameters<IProfessionalParameters>(professional));
            var response = await PostAsync<ProfessionalResponse>("insert_external_professional.aspx", content);
            // The caller's object is changed and returned, so the same instance now carries the
            // account ID.
            professional.ProfAcctId = response.ProfAcctId;

            Trace.TraceInformation(string.Format("Professional {0} Saved.", professional.ProfAcctId));
            Trace.WriteLine(string.Format("Saving Professional {0}... Complete.", professional.ProfAcctId));

            return professional;
        }

        public async Task<int> SubmitForCertification(Customer customer, Professional certifyingProfessional)
        {
            Trace.WriteLine("Submitting Certification...");

            if (customer == null)
                throw new ArgumentNullException(nameof(customer));

            if (certifyingProfessional == null)
                throw new ArgumentNullException(nameof(certifyingProfessional));

            // Saving first yields the account ID that the customer post needs; if saving throws,
            // no customer is posted.
            var savedProfessional = await SaveProfessionalAsync(certifyingProfessional);

            // This must happen before the parameters are built, because they read ProfAcctId by
            // reflection.
            customer.ProfAcctId = savedProfessional.ProfAcctId;
            
            var content = new FormUrlEncodedContent(CreatePostParameters<ICustomerParameters>(customer));
            var response = await PostAsync<CustomerResponse>("insert_external_customer.aspx", content);

            Trace.TraceInformation(string.Format("Certificaiton Confirmation {0} Received.", response.Confirmation));
            Trace.WriteLine("Submitting Certification... Complete.");

            return response.Confirmation;
        }

        private async Task<T> PostAsync<T>(string requestUrl, HttpContent content) where T : TpcResponse
        {
            Trace.WriteLine("Http Post...");

            if (string.IsNullOrWhiteSpace(requestUrl))
                throw new ArgumentException("Value cannot be null or empty.", nameof(requestUrl));

            if (content == null)
                throw new ArgumentNullException(nameof(content));

            var response = await _apiClient.PostAsync(requestUrl, content);

            // A non-2xx status throws HttpRequestException before the body is parsed.
            response.EnsureSuccessStatusCode();

            T result;
            using (var stream = await response.Content.ReadAsStreamAsync())
            {
                // A serializer is made per call for T; each response type declares tpc as its
                // root, and XML that does not match makes Deserialize throw
                // InvalidOperationException.
                var xmlSerializer = new XmlSerializer(typeof(T));
                result = (T)xmlSerializer.Deserialize(stream);
            }

            // Only Error throws, so Success and Undefined return normally; an error reply without
            // an error element makes the TpcException constructor throw ArgumentNullException
            // instead.
            if (result.Status == TpcResponseStatus.Error)
                throw new TpcException(result.Error, result.ActualError);

            Trace.WriteLine("Http Post... Complete.");
            return result;
        }

        private IEnumerable<KeyValuePair<string, string>> CreatePostParameters<T>(T instance) where T : class
        {
            Trace.WriteLine("Create Parameters...");

            // The common license and version come first, followed by one entry per non-null
            // property.
            var parameters = new List<KeyValuePair<string, string>>(CreateCommonPostParameters());

            // typeof(T) is the interface, so only its properties are read, and explicit
            // implementations such as Customer's Chs are invoked. Names are lowercased, e.g.
            // FirstName becomes firstname.
            foreach (var property in typeof(T).GetProperties())
            {
                var value = property.GetValue(instance);
                // Null values are dropped entirely, while value types such as Telephone and
                // ProfAcctId are always sent, 0 included.
                if (value != null)
                    parameters.Add(new KeyValuePair<string, string>(property.Name.ToLowerInvariant(), value.ToString()));
            }

            Trace.WriteLine("Create Parameters... Complete.");
            return parameters;
        }

        private IEnumerable<KeyValuePair<string, string>> CreateCommonPostParameters()
        {
            Trace.WriteLine("Create Common Parameters...");
            var parameters = new []
            {
                new KeyValuePair<string, string>("license", _apiLicense),
                new KeyValuePair<string, string>("version", _applicationVersion)
            };

            Trace.WriteLine("Create Common Parameters... Complete.");
            return parameters;
        }

        private HttpClient CreateApiClient(string baseAddress)
        {
            if (string.IsNullOrWhiteSpace(baseAddress))
                throw new ArgumentException("Value cannot be null or empty.", nameof(baseAddress));

            // new Uri throws UriFormatException if the address is not absolute.
            return new HttpClient { BaseAddress = new Uri(baseAddress) };
        }

        /// <summary>
        /// Dispose pattern: the flag makes calls after the first do nothing, and the client is
        /// released only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Dispose managed state (managed objects).
                    if (_apiClient != null)
                        _apiClient.Dispose();
                }

                _disposed = true;
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Releases the HttpClient; later requests then fail with ObjectDisposedException from the
        /// client.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
