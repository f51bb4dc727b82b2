// Stand-in for the Facepunch.Steamworks Steam client: always valid; remote storage keeps each file
// in a folder on disk (STEAM_STORAGE_DIR, else a folder in the temp directory), so a save outlives
// the process; achievements and stats are kept in the same folder, so a new Client, in this
// process or the next, reads back what was set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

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
        public bool Trigger(string identifier, bool apply = true) { UserValues.Set("achievements", identifier, 1); return true; }
        public bool IsUnlocked(string identifier) { return UserValues.Get("achievements", identifier) != 0; }
    }

    public class Stats
    {
        public bool Add(string name, int amount = 1, bool store = true) { UserValues.Set("stats", name, GetInt(name) + amount); return true; }
        public int GetInt(string name) { return UserValues.Get("stats", name); }
    }

    // Steam keeps a player's stats and achievements from one start to the next: here as lines
    // "name value" in a file of the remote storage folder, so a new Client reads back what was set.
    static class UserValues
    {
        static Dictionary<string, int> Read(string kind)
        {
            var values = new Dictionary<string, int>();
            byte[] bytes = new RemoteStorage().ReadBytes(kind + ".steam-user");
            if (bytes == null) return values;
            foreach (string line in Encoding.UTF8.GetString(bytes).Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                int space = line.LastIndexOf(' ');
                values[line.Substring(0, space)] = int.Parse(line.Substring(space + 1));
            }
            return values;
        }

        public static int Get(string kind, string name) { int v; return Read(kind).TryGetValue(name, out v) ? v : 0; }

        public static void Set(string kind, string name, int value)
        {
            var values = Read(kind);
            values[name] = value;
            var text = new StringBuilder();
            foreach (var pair in values) text.Append(pair.Key).Append(' ').Append(pair.Value).Append('\n');
            new RemoteStorage().WriteBytes(kind + ".steam-user", Encoding.UTF8.GetBytes(text.ToString()));
        }
    }
}
