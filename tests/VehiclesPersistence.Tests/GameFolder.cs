using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VehiclesPersistence.Tests
{
    /// <summary>
    /// A fresh game folder holding a copy of the shipped scripts folder, where the host is started as the README
    /// starts it: one host process per run, since the mod keeps much in static fields.
    /// </summary>
    public sealed class GameFolder : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "vp-" + Guid.NewGuid().ToString("N"));

        public GameFolder(bool withIni = true)
        {
            string shipped = Path.Combine(RepoRoot(), "002_GTA5VEHICLESPERSISTENCE", "scripts");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(Root, "scripts", file.Substring(shipped.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                if (withIni || !file.EndsWith(".ini")) File.Copy(file, target);
            }
            Directory.CreateDirectory(LocatorFolder);
        }

        /// <summary>The locator's working folder, where it writes vh.txt (LocalApplicationData is set to the game folder).</summary>
        public string LocatorFolder => Path.Combine(Root, "appdata", "Temp", "Vlocforg");

        public string ModFolder => Path.Combine(Root, "scripts", "VehiclesPersistence");

        public string Ini => Path.Combine(ModFolder, "VehiclesPersistence.ini");

        public string[] Saves(string character) => Directory.GetFiles(Path.Combine(ModFolder, "SaveVehicles", character), "*.xml");

        /// <summary>Sets one ini value as a user would edit the file.</summary>
        public void Set(string key, string value)
        {
            File.WriteAllLines(Ini, File.ReadAllLines(Ini).Select(l => l.StartsWith(key + "=") ? key + "=" + value : l));
        }

        /// <summary>Starts the host in the game folder, as the README starts it.</summary>
        public Process Start()
        {
            var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameHost.exe"))
            {
                WorkingDirectory = Root,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(Root, "appdata");
            return Process.Start(start);
        }

        /// <summary>Runs the host with these commands (then quit) and returns all it printed.</summary>
        public string Play(params string[] commands)
        {
            using (Process host = Start())
            {
                var error = host.StandardError.ReadToEndAsync();
                foreach (string command in commands)
                    host.StandardInput.WriteLine(command);
                host.StandardInput.WriteLine("quit");
                string output = host.StandardOutput.ReadToEnd();
                Assert.True(host.WaitForExit(60000), "the host did not end");
                return output + error.Result;
            }
        }

        static string RepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "VehiclesPersistence.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
