using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UniversalDeviceManager.Tests
{
    /// <summary>
    /// A pseudo-terminal pair made by socat, with unique link paths: the library opens
    /// <see cref="LibraryPort"/>, the device stand-in opens <see cref="DevicePort"/>.
    /// </summary>
    public sealed class PtyPair : IDisposable
    {
        private readonly Process _socat;

        public string LibraryPort { get; }

        public string DevicePort { get; }

        public PtyPair()
        {
            // A fresh GUID for each pair keeps the link paths apart when tests run in parallel.
            string stem = Path.Combine(Path.GetTempPath(), "udm-" + Guid.NewGuid().ToString("N"));
            LibraryPort = stem + "-a";
            DevicePort = stem + "-b";
            _socat = Process.Start(new ProcessStartInfo("socat",
                $"pty,raw,echo=0,link={LibraryPort} pty,raw,echo=0,link={DevicePort}")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            });
            // Polls up to 100 times at 50 ms, about 5 s in all, for both links to appear.
            for (int i = 0; i < 100 && !(File.Exists(LibraryPort) && File.Exists(DevicePort)); i++)
            {
                Thread.Sleep(50);
            }
            if (!File.Exists(LibraryPort) || !File.Exists(DevicePort))
            {
                throw new InvalidOperationException("socat did not make the pty pair");
            }
        }

        public void Dispose()
        {
            // Kills socat only while it still runs, then waits up to 2 s for it to exit.
            if (!_socat.HasExited)
            {
                _socat.Kill();
                _socat.WaitForExit(2000);
            }
            _socat.Dispose();
        }
    }
}
