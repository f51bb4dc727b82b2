// Stand-in for the Facepunch.Steamworks Steam client: always valid; remote storage keeps each file
// in a folder on disk (STEAM_STORAGE_DIR, else a folder in the temp directory), so a save outlives
// the process; achievements and stats keep what was set so it can be read back.
using System;
using System.Collections.Generic;
using System.IO;

namespace Facepunch.Steamworks
{
    public static class Config
    {
        public static string Platform { get; private set; }
        public static void ForUnity(string platform) { Platform = platform; }
    }

    public class Client : IDisposable
    {
        public uint AppId { get; }
        public bool IsValid { get; private set; } = true;
        public DirectoryInfo InstallFolder { get { return new DirectoryInfo(AppContext.BaseDirectory); } }
        public RemoteStorage RemoteStorage { get; } = new RemoteStorage();
        public Achievements Achievements { get; } = new Achievements();
        public Stats Stats { get; } = new Stats();

        public Client(uint appId) { AppId = appId; }
        public void Dispose() { IsValid = false; }
    }

    public class RemoteStorage
    {
        public static string Folder
        {
            get { return Environment.GetEnvironmentVariable("STEAM_STORAGE_DIR") ?? Path.Combine(Path.GetTempPath(), "steam-remote-storage"); }
        }
        public byte[] ReadBytes(string path)
        {
            string file = Path.Combine(Folder, path);
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }
        public bool WriteBytes(string path, byte[] data)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(Path.Combine(Folder, path), data);
            return true;
        }
    }

    public class Achievements
    {
        readonly HashSet<string> unlocked = new HashSet<string>();
        public bool Trigger(string identifier, bool apply = true) { unlocked.Add(identifier); return true; }
        public bool IsUnlocked(string identifier) { return unlocked.Contains(identifier); }
    }

    public class Stats
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public bool Add(string name, int amount = 1, bool store = true) { ints[name] = GetInt(name) + amount; return true; }
        public int GetInt(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
    }
}
