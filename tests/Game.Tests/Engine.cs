/*
 * Base for engine tests: each instance starts with a reset engine loop and its own PlayerPrefs
 * file in the temp folder, and Dispose resets the loop again and deletes that file. It also offers
 * helpers to pick a free loopback port and build the handler URL for it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>A fresh player for each test: no objects, time at zero, empty PlayerPrefs.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            EngineLoop.Reset();
            // A new GUID per test keeps one test from reading preferences written by another.
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
        }

        /// <summary>
        /// Binding to port 0 lets the system choose an unused port, which is read back and released
        /// so a server can take it.
        /// </summary>
        protected static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        protected static string LocalUrl(int port) => "http://127.0.0.1:" + port + "/Handlers/";

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            File.Delete(PlayerPrefs.FilePath);
        }
    }
}
