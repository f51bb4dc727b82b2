/*
 * Persists one serializable object graph using BinaryFormatter. The shared abstract API has two
 * implementations: one writes to Steam remote storage and one writes to a desktop file. A static
 * field caches the active saver: setSteamFileSaver always replaces it, while fileSaverForPlatform
 * returns the cached saver or creates a Steam saver on first use. Reads return default(T), which
 * is null for a class, when nothing can be read or deserialized, and Data treats that as having no
 * save.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Facepunch.Steamworks;
using UnityEngine;


public abstract class FileSaver {

    private static FileSaver fileSaverInstance;

    public abstract T readSaveFile<T>();

    public abstract void writeSaveFile<T>(T save);

    public abstract void resetData();

    public static FileSaver setSteamFileSaver(Facepunch.Steamworks.Client client)
    {
        fileSaverInstance = new SteamFileSaver(client);
        return fileSaverInstance;
    }

    public static FileSaver fileSaverForPlatform(string filename = "save")
    {
        if (fileSaverInstance != null) return fileSaverInstance;
        fileSaverInstance = new SteamFileSaver(new Facepunch.Steamworks.Client(0u)); // Steam app id placeholder
        return fileSaverInstance;
    }
}

class MemoryFileSaver : FileSaver
{
    public MemoryFileSaver ()
    {

    }

    string path
    {
        get
        {
            // Fixed file "conduct.save" in the current user's desktop folder.
            return Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/conduct.save";
        }
    }

    public override T readSaveFile<T>()
    {
        try
        {
            var data = File.ReadAllBytes(path);
            var stream = new MemoryStream(data);

            var bf = new BinaryFormatter();

            return (T)bf.Deserialize(stream);
        }
        catch (Exception e)
        {
            // A missing file and corrupt data both end up here and return default(T).
            return default(T);
        }
    }

    public override void writeSaveFile<T>(T save)
    {
        var stream = new MemoryStream(10000);

        var bf = new BinaryFormatter();
        bf.Serialize(stream, save);
        File.WriteAllBytes(path, stream.GetBuffer());
    }

    public override void resetData()
    {
        File.Delete(path);
    }
}

class SteamFileSaver : FileSaver
{

    public SteamFileSaver(Facepunch.Steamworks.Client client)
    {
        this.client = client;
    }

    public override T readSaveFile<T>()
    {
        // With a null client or null RemoteStorage, the conditional access yields null, so a read
        // reports no data.
        var data = client?.RemoteStorage?.ReadBytes(filename);
        if (data == null)
        {
            Debug.Log("Couldn't open");
            return default(T);
        }
        try
        {
            var stream = new MemoryStream(data);

            var bf = new BinaryFormatter();

            return (T)bf.Deserialize(stream);
        }
        catch (Exception e)
        {
            return default(T);
        }
    }

    public override void writeSaveFile<T>(T save)
    {
        var stream = new MemoryStream(10000);
        var bf = new BinaryFormatter();
        bf.Serialize(stream, save);
        var data = stream.GetBuffer();
        client?.RemoteStorage?.WriteBytes(filename, data);
    }

    public override void resetData()
    {
        // Needs a non-null client. The empty file left behind makes the next Deserialize throw,
        // which readSaveFile turns into default(T).
        client.RemoteStorage.WriteBytes(filename, new byte[0]);
    }

    Client client;
    string filename = "conduct2.sav";
}
