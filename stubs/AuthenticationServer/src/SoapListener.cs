//
// STAND-IN: part of the authentication server stand-in (see Program.cs): the SOAP over HTTP
// listener.
//
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace AuthenticationServer
{
    /// <summary>
    /// Serves SOAP 1.1 requests over HTTP on this machine (127.0.0.1), one at a time, and hands
    /// each operation with its named arguments to a handler
    /// </summary>
    public class SoapListener : IDisposable
    {
        const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>
        /// The argument under which the handler finds the IP address of the caller
        /// </summary>
        public const string RemoteAddress = "#remoteAddress";

        private HttpListener _listener;
        private Thread _thread;
        private string _serviceNamespace;
        private Func<string, Dictionary<string, string>, string> _handler;

        /// <summary>
        /// Create a listener
        /// </summary>
        /// <param name="serviceNamespace">The XML namespace of the service's messages</param>
        /// <param name="handler">Called with the operation name and its arguments (element name
        /// and text, and the caller's address under <see cref="RemoteAddress"/>); returns the text
        /// of the result, or null for none</param>
        public SoapListener(string serviceNamespace, Func<string, Dictionary<string, string>, string> handler)
        {
            _serviceNamespace = serviceNamespace;
            _handler = handler;
        }

        /// <summary>
        /// Start serving on the given port of 127.0.0.1 (also reached as localhost)
        /// </summary>
        public void Start(int port)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            _listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
            _listener.Start();
            _thread = new Thread(Serve);
            _thread.IsBackground = true;
            _thread.Start();
        }

        /// <summary>
        /// Stop serving
        /// </summary>
        public void Dispose()
        {
            if (_listener != null)
            {
                _listener.Close();
                _listener = null;
            }
        }

        private void Serve()
        {
            HttpListener listener = _listener;
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;     // closed
                }
                Handle(context);
            }
        }

        /// <summary>
        /// Answer one request: the body element's name is the operation ("Op" or "OpRequest"), its
        /// child elements the arguments; the reply is OpResponse/OpResult or a SOAP fault
        /// </summary>
        private void Handle(HttpListenerContext context)
        {
            string reply;
            int status = 200;
            try
            {
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlNamespaceManager names = new XmlNamespaceManager(request.NameTable);
                names.AddNamespace("s", SoapNamespace);
                XmlElement body = (XmlElement)request.SelectSingleNode("/s:Envelope/s:Body", names);
                XmlElement call = FirstElement(body);
                string operation = call.LocalName;
                if (operation.EndsWith("Request"))
                {
                    operation = operation.Substring(0, operation.Length - "Request".Length);
                }
                Dictionary<string, string> arguments = new Dictionary<string, string>();
                foreach (XmlNode node in call.ChildNodes)
                {
                    if (node is XmlElement)
                    {
                        arguments[node.LocalName] = node.InnerText;
                    }
                }
                arguments[RemoteAddress] = context.Request.RemoteEndPoint.Address.ToString();
                string result = _handler(operation, arguments);
                StringBuilder content = new StringBuilder();
                content.AppendFormat("<{0}Response xmlns=\"{1}\">", operation, _serviceNamespace);
                if (result != null)
                {
                    content.AppendFormat("<{0}Result>{1}</{0}Result>", operation, Escape(result));
                }
                content.AppendFormat("</{0}Response>", operation);
                reply = content.ToString();
            }
            catch (Exception e)
            {
                status = 500;
                reply = string.Format("<s:Fault><faultcode>s:Server</faultcode><faultstring>{0}</faultstring></s:Fault>", Escape(e.Message));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><s:Envelope xmlns:s=\"{0}\"><s:Body>{1}</s:Body></s:Envelope>",
                SoapNamespace, reply));
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // the client has gone
            }
        }

        private static XmlElement FirstElement(XmlNode parent)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node is XmlElement)
                {
                    return (XmlElement)node;
                }
            }
            throw new InvalidDataException("The SOAP body holds no operation");
        }

        private static string Escape(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }
    }
}
