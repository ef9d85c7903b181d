// Stand-in for the backup web service, which can't be had here: an HttpListener on 127.0.0.1 that
// answers the SOAP calls of BAWebService2 (DepositDigiNotarKey, ManageDigiNotarKey,
// SetEncryptionKey_Question) for one account, keeping the deposited key and reminder in memory.
using System;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace BackupWebService
{
    public sealed class BackupWebServiceStandIn : IDisposable
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string ServiceNamespace = "http://services.backup.example/OnlineServices/";

        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;
        private readonly object sync = new object();
        private string depositedHash;

        public BackupWebServiceStandIn(int port)
        {
            Url = string.Format("http://127.0.0.1:{0}/OnlineServices/WebService.asmx", port);
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public string Url { get; private set; }

        /// <summary>
        /// The last reminder question stored, null before any.
        /// </summary>
        public string Reminder { get; private set; }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            int status = 200;
            string body;
            try
            {
                var request = new XmlDocument { XmlResolver = null };
                request.Load(context.Request.InputStream);
                var names = new XmlNamespaceManager(request.NameTable);
                names.AddNamespace("soap", SoapNamespace);
                var call = request.SelectSingleNode("/soap:Envelope/soap:Body/*", names) as XmlElement;
                if (call == null)
                    throw new InvalidOperationException("BAWS001000: no SOAP call in the request");
                lock (sync)
                    body = Result(call.LocalName, Call(call));
            }
            catch (Exception ex)
            {
                status = 500;
                body = string.Format("<soap:Fault><faultcode>soap:Server</faultcode><faultstring>{0}</faultstring><detail /></soap:Fault>",
                    SecurityElement.Escape(ex.Message));
            }

            var bytes = Encoding.UTF8.GetBytes(string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"{0}\"><soap:Body>{1}</soap:Body></soap:Envelope>",
                SoapNamespace, body));
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            using (var output = context.Response.OutputStream)
                output.Write(bytes, 0, bytes.Length);
        }

        private string Call(XmlElement call)
        {
            switch (call.LocalName)
            {
                case "DepositDigiNotarKey":
                    var hash = Parameter(call, "HashData");
                    if (depositedHash == null)
                    {
                        depositedHash = hash;
                        return "true";
                    }
                    if (depositedHash == hash)
                        return "false";
                    throw new InvalidOperationException("BAWS011904: another secret key has been deposited for this account");
                case "ManageDigiNotarKey":
                    return depositedHash != null && depositedHash == Parameter(call, "keyData") ? "KeyCorrect" : "KeyFaulty";
                case "SetEncryptionKey_Question":
                    Reminder = Parameter(call, "question");
                    return "true";
                default:
                    throw new InvalidOperationException("BAWS001001: unknown call " + call.LocalName);
            }
        }

        private static string Parameter(XmlElement call, string name)
        {
            var node = call.SelectSingleNode(string.Format("//*[local-name()='{0}']", name));
            if (node == null)
                throw new InvalidOperationException("BAWS001002: no " + name + " in " + call.LocalName);
            return node.InnerText;
        }

        private static string Result(string call, string value)
        {
            return string.Format("<{0}Response xmlns=\"{1}\"><{0}Result>{2}</{0}Result></{0}Response>", call, ServiceNamespace, value);
        }

        public void Dispose()
        {
            listener.Close();
            thread.Join(TimeSpan.FromSeconds(5));
        }
    }
}
