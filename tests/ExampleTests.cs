/*
 * Runs the game end to end. One test drives it through the typed commands that Program.Execute
 * accepts and checks that the save is loaded again after a quit and a host reset. The other runs
 * the Automator's Airtable download against a local Ruby server and then against a raw socket,
 * reading the results from the log and the download folder.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class ExampleTests {
    [Fact]
    public void TheTypedCommandsPlayFromSplashToGameAndTheSaveComesBackAfterQuit() {
        using (var world = new TestWorld()) {
            Program.Start();
            TestWorld.Run("wait 1.1", "show");
            Assert.Contains("Play (0, 0) (button)", world.Log);
            // Clicking Play and waiting lets the game scene load. Then three taps and a drag take
            // the tutorial to completion.
            TestWorld.Run("click Play", "wait 1", "tap 0 3", "tap 0 3", "tap 0 3", "drag -1 -3.9 2 -4");
            Assert.Contains("FTUE Completed", world.Log);
            // Each of these is malformed in its own way: a button that doesn't exist, an unknown
            // word, and tap given one number.
            TestWorld.Run("click Nothing", "bounce", "tap 1");
            Assert.Contains("No button 'Nothing' to click here.", world.Log);
            Assert.Contains("Unknown command: bounce", world.Log);
            Assert.Contains("Missing numbers after tap", world.Log);
            // Execute returns false for quit. The restart below must find the apple where this
            // session left it.
            Assert.False(Program.Execute("quit"));

            Host.Reset();
            Program.Start();
            TestWorld.Run("wait 1.1", "click Play", "wait 1", "show");
            Assert.Contains("Apple (2, -4.1) [Foreground:0]", world.Log);
        }
    }

    /// <summary>
    /// Walks up from the test binaries until it reaches the folder holding PlayWorld.slnx, because
    /// the Ruby server script is addressed relative to that folder.
    /// </summary>
    static string ProjectRoot() {
        var dir = new DirectoryInfo(System.AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "PlayWorld.slnx"))) dir = dir.Parent;
        return dir.FullName;
    }

    [Fact]
    public void AutomatorDownloadsEveryTableFromTheAirtableStandIn() {
        using (var world = new TestWorld()) {
            var root = ProjectRoot();
            // Binding to port 0 makes the system pick a free port. The listener is stopped at once
            // so that the server can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var output = Path.Combine(world.SaveDir, "airtable");
            // The Automator reads its API address, base id and download folder from these
            // variables.
            System.Environment.SetEnvironmentVariable("AIRTABLE_API_URL", "http://127.0.0.1:" + port + "/v0");
            System.Environment.SetEnvironmentVariable("AIRTABLE_BASE_ID", "appTest");
            System.Environment.SetEnvironmentVariable("AIRTABLE_DOWNLOAD_DIR", output);
            var previous = Directory.GetCurrentDirectory();
            // The server's script and data paths are relative, so the working directory is set to
            // the project root and restored in the finally block.
            Directory.SetCurrentDirectory(root);
            var automator = ScriptableObject.CreateInstance<Automator>();
            try {
                using (var server = Process.Start(new ProcessStartInfo("ruby", "stubs/airtable_server.rb " + port + " stubs/airtable test-key 2") { RedirectStandardOutput = true })) {
                    // Reading the server's first output line waits until it is ready, before any
                    // request is made.
                    server.StandardOutput.ReadLine();
                    try {
                        System.Environment.SetEnvironmentVariable("AIRTABLE_API_KEY", "test-key");
                        automator.FetchAirtableData();
                        Assert.Contains("Assets: 5 records", world.Log);
                        Assert.Contains("Character Interactions: 2 records", world.Log);
                        Assert.Equal(new[] { "recAsset1", "recAsset2", "recAsset3", "recAsset4", "recAsset5" },
                            System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(output, "assets.json"))).RootElement.EnumerateArray().Select(r => r.GetProperty("id").GetString()));
                        // One file is written per table, four in all.
                        Assert.Equal(4, Directory.GetFiles(output).Length);

                        // With the wrong key, the server answers 401 and the Automator logs it as
                        // an error for the Assets table.
                        System.Environment.SetEnvironmentVariable("AIRTABLE_API_KEY", "wrong-key");
                        automator.FetchAirtableData();
                        Assert.Contains("Error: Assets: HTTP 401", world.Log);
                    } finally {
                        // Killing the server in finally makes sure the process ends even when an
                        // assertion fails.
                        server.Kill();
                    }
                }
                // With the server gone, nothing answers on the port, so the fetch logs a download
                // failure rather than an HTTP status.
                System.Environment.SetEnvironmentVariable("AIRTABLE_API_KEY", "test-key");
                automator.FetchAirtableData();
                Assert.Contains("Error: Download failed", world.Log);

                // A long error page fills the script's stderr before its stdout ends.
                listener = new TcpListener(IPAddress.Loopback, port);
                // The same port is reused, so the Automator's URL from the environment still
                // points here.
                listener.Start();
                var page = new string('x', 200000);
                System.Threading.Tasks.Task.Run(() => {
                    using (var client = listener.AcceptTcpClient()) {
                        var stream = client.GetStream();
                        var request = new StreamReader(stream);
                        // Reads request lines up to the blank one that ends the headers, and only
                        // then answers.
                        while (!string.IsNullOrEmpty(request.ReadLine())) { }
                        var bytes = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 500 Server Error\r\nContent-Length: " + page.Length + "\r\nConnection: close\r\n\r\n" + page);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                });
                // The fetch runs on a background thread so that a hang fails the Join after 30
                // seconds instead of blocking the test run.
                var fetch = new System.Threading.Thread(automator.FetchAirtableData) { IsBackground = true };
                fetch.Start();
                Assert.True(fetch.Join(30000));
                // The whole 200000-character body must reach the log with the status.
                Assert.Contains("Error: Assets: HTTP 500 " + page, world.Log);
                listener.Stop();
            } finally {
                Directory.SetCurrentDirectory(previous);
            }
        }
    }
}
