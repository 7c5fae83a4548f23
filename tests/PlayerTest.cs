using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the example's scenes and the app's code in stepped time against the backend stand-in,
/// started here on a free loopback port; the engine stand-in is one per process.
/// </summary>
public abstract class PlayerTest : IDisposable
{
    static readonly Uri server = startServer();
    protected readonly Proxy proxy = new Proxy();
    readonly string dataPath = Directory.CreateTempSubdirectory().FullName;

    protected PlayerTest()
    {
        Host.reset();
        Application.persistentDataPath = dataPath;
        HttpClient.DefaultProxy = proxy;
    }

    public void Dispose() => Directory.Delete(dataPath, true);

    static Uri startServer()
    {
        var app = SchoolDataServer.create(new[] { "--urls", "http://127.0.0.1:0" });
        app.StartAsync().Wait();
        return new Uri(app.Urls.First());
    }

    /// <summary>Both scenes built and the site list loaded.</summary>
    protected static void start()
    {
        Program.buildStartScene();
        runUntil(() => MapManager.instance != null && MapManager.instance.IsFinishedLoadSchoolConfig);
    }

    protected static void login()
    {
        Program.command("login");
        runUntil(() => Record.instance.curRecordList.Count == 3);
        run(0.1f);
    }

    protected static void open(int row)
    {
        Program.command("open " + row);
        runUntil(() => Program.viewPanel.gameObject.activeSelf);
    }

    protected static void run(float seconds)
    {
        for (float time = 0; time < seconds; time += 0.05f)
        {
            Host.runFrame(0.05f);
            Thread.Sleep(1);
        }
    }

    protected static void runUntil(Func<bool> done)
    {
        for (int frame = 0; !done(); frame++)
        {
            Assert.True(frame < 2000, "timed out");
            run(0.05f);
        }
    }

    protected int requests(string path) => proxy.requests.Count(p => p == path);

    /// <summary>Sends every request to the backend stand-in, or refuses it, and notes its path.</summary>
    protected class Proxy : IWebProxy
    {
        public Func<Uri, bool> refuse = destination => false;
        public ConcurrentQueue<string> requests = new ConcurrentQueue<string>();
        public ICredentials Credentials { get; set; }
        public bool IsBypassed(Uri host) => false;

        public Uri GetProxy(Uri destination)
        {
            requests.Enqueue(destination.AbsolutePath);
            return refuse(destination) ? new Uri("http://127.0.0.1:9") : server;
        }
    }
}
