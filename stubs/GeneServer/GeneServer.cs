// Stand-in for the game's web service (GeneWebservice.asmx) and the database behind it.
// It answers the SOAP call wsCallStoredProcedure01(fstrSQL): the text "EXEC NAME @P= 'v',..." is parsed,
// the procedure of that name (a method of this partial class, matched without regard to case) runs
// on the state held in memory, and its DataSet goes back. Master data comes from Seed.xml.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;

public partial class GeneServer
{
    const string Tempuri = "http://tempuri.org/";

    public DataSet State = new DataSet("GENE");

    HttpListener listener;
    Thread thread;
    readonly object stateLock = new object();
    readonly Dictionary<string, MethodInfo> procedures = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

    public GeneServer(string seedPath)
    {
        State.ReadXml(seedPath);
        foreach (MethodInfo method in typeof(GeneServer).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
        {
            if (method.Name.StartsWith("SP_", StringComparison.OrdinalIgnoreCase) && method.ReturnType == typeof(DataSet))
            {
                procedures[method.Name] = method;
            }
        }
    }

    public string Url { get; private set; }

    public void Start(string address, int port)
    {
        Url = "http://" + address + ":" + port + "/GeneWebservice.asmx";
        listener = new HttpListener();
        listener.Prefixes.Add("http://" + address + ":" + port + "/");
        listener.Start();
        thread = new Thread(Serve) { IsBackground = true };
        thread.Start();
    }

    public void Stop()
    {
        listener.Stop();
        listener.Close();
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            try { Answer(context); }
            catch (Exception) { }
        }
    }

    void Answer(HttpListenerContext context)
    {
        string body;
        using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
        {
            body = reader.ReadToEnd();
        }
        string reply;
        try
        {
            XmlDocument request = new XmlDocument();
            request.LoadXml(body);
            // The method is recognised by the fstrSQL element alone; the SOAPAction header and the
            // request path are not read, whereas an ASMX service chooses the web method from the
            // SOAP action.
            XmlNode sql = request.GetElementsByTagName("fstrSQL", Tempuri)[0];
            if (sql == null)
            {
                throw new InvalidOperationException("only wsCallStoredProcedure01 is served");
            }
            reply = Envelope(Execute(sql.InnerText));
            context.Response.StatusCode = 200;
        }
        catch (Exception ex)
        {
            Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
            reply = Fault(inner.Message);
            context.Response.StatusCode = 500;
        }
        byte[] bytes = Encoding.UTF8.GetBytes(reply);
        context.Response.ContentType = "text/xml; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    /// <summary>Runs "EXEC NAME @P= 'v',..." and returns the procedure's DataSet.</summary>
    public DataSet Execute(string sql)
    {
        string text = sql.Trim();
        if (!text.StartsWith("EXEC ", StringComparison.OrdinalIgnoreCase))
        {
            throw new ArgumentException("not an EXEC statement");
        }
        text = text.Substring(5).Trim();
        int space = text.IndexOf(' ');
        string name = space < 0 ? text : text.Substring(0, space);
        Dictionary<string, string> parameters = ParseParameters(space < 0 ? string.Empty : text.Substring(space + 1));

        MethodInfo procedure;
        if (!procedures.TryGetValue(name, out procedure))
        {
            throw new MissingMethodException("Could not find stored procedure '" + name + "'.");
        }
        lock (stateLock)
        {
            DataSet result = (DataSet)procedure.Invoke(this, new object[] { parameters });
            State.AcceptChanges();
            result.AcceptChanges();
            return result;
        }
    }

    static Dictionary<string, string> ParseParameters(string text)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        int i = 0;
        while (i < text.Length)
        {
            while (i < text.Length && (text[i] == ' ' || text[i] == ',')) i++;
            if (i >= text.Length) break;
            int equal = text.IndexOf('=', i);
            if (equal < 0) throw new ArgumentException("bad parameter list");
            string name = text.Substring(i, equal - i).Trim().TrimStart('@');
            // Only a quoted value is read: an unquoted one such as @P=5, which T-SQL's EXEC
            // accepts, is not taken as that parameter's value.
            i = text.IndexOf('\'', equal);
            if (i < 0) throw new ArgumentException("parameter " + name + " has no value");
            StringBuilder value = new StringBuilder();
            i++;
            while (true)
            {
                if (i >= text.Length) throw new ArgumentException("unclosed string");
                if (text[i] == '\'')
                {
                    if (i + 1 < text.Length && text[i + 1] == '\'') { value.Append('\''); i += 2; continue; }
                    i++;
                    break;
                }
                value.Append(text[i]);
                i++;
            }
            parameters[name] = value.ToString();
        }
        return parameters;
    }

    static string Envelope(DataSet result)
    {
        StringBuilder text = new StringBuilder();
        XmlWriterSettings settings = new XmlWriterSettings { Encoding = Encoding.UTF8, OmitXmlDeclaration = false };
        using (XmlWriter writer = XmlWriter.Create(text, settings))
        {
            writer.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
            writer.WriteStartElement("soap", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
            writer.WriteStartElement("wsCallStoredProcedure01Response", Tempuri);
            writer.WriteStartElement("wsCallStoredProcedure01Result", Tempuri);
            result.WriteXmlSchema(writer);
            result.WriteXml(writer, XmlWriteMode.DiffGram);
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        return text.ToString();
    }

    static string Fault(string message)
    {
        return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault>"
            + "<faultcode>soap:Server</faultcode><faultstring>" + System.Security.SecurityElement.Escape(message) + "</faultstring>"
            + "</soap:Fault></soap:Body></soap:Envelope>";
    }

    public static void Main(string[] args)
    {
        string address = args.Length > 0 ? args[0] : "127.0.0.1";
        int port = args.Length > 1 ? int.Parse(args[1]) : 50004;
        string seed = args.Length > 2 ? args[2] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Seed.xml");
        GeneServer server = new GeneServer(seed);
        server.Start(address, port);
        Console.WriteLine("GeneServer stand-in listening at " + server.Url);
        Thread.Sleep(Timeout.Infinite);
    }
}
