// Stand-in for the PelsaVan TPC service: an HTTP server on 127.0.0.1 that takes the forms that TpcService posts
// and answers in the service's XML. It serves the FCC statement and the models from tpc-data.xml, saves
// professionals and customers in memory, and judges no licence.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace TpcServer
{
    public class Server : IDisposable
    {
        private const int MissingValueError = 100;
        private const int SoftwareUpgradeRequiredError = 200;

        private readonly HttpListener _listener = new HttpListener();
        private readonly XElement _data;
        private readonly object _lock = new object();
        private readonly Dictionary<int, NameValueCollection> _professionals = new Dictionary<int, NameValueCollection>();
        private readonly Dictionary<int, NameValueCollection> _customers = new Dictionary<int, NameValueCollection>();
        private int _lastProfAcctId = 1000;
        private int _lastConfirmation = 500000;

        /// <summary>The lowest version that a client may post; null accepts every version.</summary>
        public Version MinimumVersion { get; set; }

        /// <summary>The forms of the customers that were certified, by confirmation number.</summary>
        public IReadOnlyDictionary<int, NameValueCollection> Customers => _customers;

        public Server(int port, Version minimumVersion = null)
        {
            MinimumVersion = minimumVersion;
            _data = XElement.Load(Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "tpc-data.xml"));
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public static void Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: TpcServer.exe PORT [MINIMUM-VERSION]");
                Environment.ExitCode = 2;
                return;
            }

            using (var server = new Server(port, args.Length > 1 ? Version.Parse(args[1]) : null))
            {
                server.Start();
                Console.WriteLine($"TPC stand-in listening on http://127.0.0.1:{port}/");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                NameValueCollection form;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    form = HttpUtility.ParseQueryString(reader.ReadToEnd());
                }

                var page = Path.GetFileNameWithoutExtension(context.Request.Url.AbsolutePath);
                var answer = Process(page, form);
                if (answer == null)
                {
                    response.StatusCode = 404;
                    return;
                }

                response.ContentType = "text/xml";
                answer.Save(response.OutputStream);
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>Answers one posted form; null for a page that the service does not have.</summary>
        private XElement Process(string page, NameValueCollection form)
        {
            if (MinimumVersion != null && (!Version.TryParse(form["version"], out var version) || version < MinimumVersion))
            {
                return Error(page, SoftwareUpgradeRequiredError, "Software upgrade required.", $"version {form["version"]} is lower than {MinimumVersion}");
            }

            switch (page)
            {
                case "get_fccverbiage":
                    return Success(page, _data.Element("fccverbiage"));
                case "get_models":
                    return Success(page, _data.Element("models"));
                case "insert_external_professional":
                    return Missing(page, form, "firstname", "lastname") ?? Success(page, new XAttribute("profacctid", Save(form)));
                case "insert_external_customer":
                    return Missing(page, form, "firstname", "lastname") ?? Certify(page, form);
                default:
                    return null;
            }
        }

        private int Save(NameValueCollection form)
        {
            lock (_lock)
            {
                _professionals[++_lastProfAcctId] = form;
                return _lastProfAcctId;
            }
        }

        private XElement Certify(string page, NameValueCollection form)
        {
            lock (_lock)
            {
                if (!int.TryParse(form["profacctid"], out var profAcctId) || !_professionals.ContainsKey(profAcctId))
                {
                    return Error(page, MissingValueError, "Required value missing.", $"profacctid {form["profacctid"]} was not issued");
                }

                _customers[++_lastConfirmation] = form;
                return Success(page, new XElement("Confirmation", _lastConfirmation));
            }
        }

        private static XElement Missing(string page, NameValueCollection form, params string[] names)
        {
            var missing = names.Where(n => string.IsNullOrWhiteSpace(form[n])).ToArray();
            return missing.Any() ? Error(page, MissingValueError, "Required value missing.", "missing " + string.Join(", ", missing)) : null;
        }

        private static XElement Success(string page, object content)
        {
            return new XElement("tpc", new XAttribute("action", page), new XAttribute("status", "success"), content);
        }

        private static XElement Error(string page, int id, string text, string actualText)
        {
            return new XElement("tpc", new XAttribute("action", page), new XAttribute("status", "error"),
                new XElement("error", new XAttribute("id", id), text),
                new XElement("actualerror", new XAttribute("id", id + 1), actualText));
        }
    }
}
