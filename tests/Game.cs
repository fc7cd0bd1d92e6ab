using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game as a user plays it: the stand-in server in-process on a free loopback port, and the
/// console player's own commands on the stand-in engine.</summary>
public sealed class Game : IDisposable
{
    public readonly GeneServer Server;
    public readonly int Port;
    public readonly List<string> Log = new List<string>();
    readonly Action<string> logged;

    public Game(bool withServer = true)
    {
        Port = FreePort();
        if (withServer)
        {
            Server = new GeneServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Seed.xml"));
            Server.Start("127.0.0.1", Port);
        }
        Environment.SetEnvironmentVariable("GENE_SERVICE_URL", "http://127.0.0.1:" + Port + "/GeneWebservice.asmx");
        PlayerPrefs.FilePath = Path.GetTempFileName();
        PlayerPrefs.Reload();
        Application.ResetQuit();
        clsVar.isDayCheckPopup = true;
        clsVar.strFirstConnect = "N";
        logged = Log.Add;
        PlayerLoop.Logged += logged;
    }

    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public string Start(string scene)
    {
        PlayerLoop.LoadFirstScene(scene);
        UnityPlayer.Run(0.1);
        return UnityPlayer.Screen();
    }

    /// <summary>Runs the player's commands and returns the screen after them.</summary>
    public string Do(params string[] commands)
    {
        foreach (string command in commands) UnityPlayer.Command(command);
        return UnityPlayer.Screen();
    }

    public string Screen { get { return UnityPlayer.Screen(); } }

    public static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

    /// <summary>No script threw (the engine logs what a script throws, as Unity does).</summary>
    public void AssertNoException() { Assert.DoesNotContain(Log, line => line.Contains("Exception")); }

    /// <summary>A user's goods, status or item count in the server's state.</summary>
    public string Info(string user, string key)
    {
        return Server.State.Tables["USERINFO"].Select("USERID = '" + user + "' AND INFO_KEY = '" + key + "'")[0]["INFO_VALUE"].ToString();
    }

    /// <summary>Sets a user's goods, status or item count in the server's state.</summary>
    public void SetInfo(string user, string key, object value)
    {
        Server.State.Tables["USERINFO"].Select("USERID = '" + user + "' AND INFO_KEY = '" + key + "'")[0]["INFO_VALUE"] = value.ToString();
    }

    public string Text(string reference) { return UnityPlayer.Named(reference).GetComponent<UnityEngine.UI.Text>().text; }

    /// <summary>The message box's text, or null when it is closed.</summary>
    public string Message
    {
        get
        {
            ModalPanel panel = ModalPanel.Instance();
            return panel.modalPanelObject.activeInHierarchy ? panel.question.text : null;
        }
    }

    public DataTable Sql(string exec, int table = 0) { return Server.Execute(exec).Tables[table]; }

    /// <summary>Makes an account on the server and logs in with it through scLogin.</summary>
    public string Login(string id, string name = null)
    {
        Sql("EXEC SP_frmJoin_INSERT_User @PS_USERID= '" + id + "',@PS_USERNAME= '" + (name ?? id + "nick") + "',@PS_USERPW= 'pw'");
        Sql("EXEC SP_ucLOGIN_check @PS_USERID= '" + id + "',@PS_USERPW= 'pw'");
        Start("scLogin");
        return Do("type infieldUserId " + id, "type infieldPass pw", "send scLogin ClickLogin");
    }

    public void Dispose()
    {
        PlayerLoop.Logged -= logged;
        if (Server != null) Server.Stop();
        File.Delete(PlayerPrefs.FilePath);
    }
}

/// <summary>An endpoint that only records what is sent to it and answers nothing useful.</summary>
public sealed class Recorder : IDisposable
{
    public readonly List<string> Requests = new List<string>();
    readonly HttpListener listener = new HttpListener();

    public Recorder(int port)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        listener.BeginGetContext(Answer, null);
    }

    void Answer(IAsyncResult result)
    {
        HttpListenerContext context;
        try { context = listener.EndGetContext(result); }
        catch (Exception) { return; }
        using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) Requests.Add(reader.ReadToEnd());
        context.Response.StatusCode = 500;
        context.Response.Close();
        listener.BeginGetContext(Answer, null);
    }

    public void Dispose() { listener.Close(); }
}
