using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

// Shared Save/Load for the settings and audits classes (gameplay_Settings, price_replay_Settings,
// Coil_Settings, Servo_Settings, AV_Settings, Game_Audits). Every public setting_options field is
// stored by its name with only its "which" (the list index, or the number of a range item); the
// options themselves are rebuilt in code by the constructor, so the boxed types stay as built.
public class settings_base
{
    private static string root = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? @"c:\TCM_game" : "/game";
    protected string fileName;

    public settings_base(string fileName)
    {
        this.fileName = fileName;
    }

    // location "" = local, "media" = USB stick; folder "game_settings" or "audits"
    private static string folderPath(string location, string folder)
    {
        if (location == "media")
        {
            return Path.Combine(root, "media", "TCM");
        }
        if (folder == "game_settings")
        {
            return Path.Combine(root, "settings");
        }
        return Path.Combine(root, folder);
    }

    private FieldInfo[] settingFields()
    {
        return Array.FindAll(GetType().GetFields(BindingFlags.Public | BindingFlags.Instance), f => f.FieldType == typeof(setting_options));
    }

    public void Save(string location, string folder)
    {
        string path = Path.Combine(folderPath(location, folder), fileName);
        try
        {
            JObject data = new JObject();
            foreach (FieldInfo field in settingFields())
            {
                setting_options item = (setting_options)field.GetValue(this);
                if (item != null)
                {
                    data[field.Name] = JToken.FromObject((object)item.which);
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path + ".tmp", data.ToString(Formatting.Indented));
            File.Move(path + ".tmp", path, true);
        }
        catch (Exception e)
        {
            Debug.Log("Settings save failed " + path + ": " + e.Message);
        }
    }

    // returns a new object of the same class: the saved choices over the defaults
    public object Load(string location, string folder)
    {
        settings_base loaded = (settings_base)(GetType().GetConstructor(Type.EmptyTypes) != null
            ? Activator.CreateInstance(GetType())
            : Activator.CreateInstance(GetType(), fileName));
        string path = Path.Combine(folderPath(location, folder), fileName);
        JObject data;
        try
        {
            if (!File.Exists(path))
            {
                return loaded;
            }
            data = JObject.Parse(File.ReadAllText(path));
        }
        catch (Exception e)
        {
            Debug.Log("Settings load failed " + path + ", using defaults: " + e.Message);
            return loaded;
        }
        foreach (FieldInfo field in loaded.settingFields())
        {
            setting_options item = (setting_options)field.GetValue(loaded);
            JValue saved = data[field.Name] as JValue;
            if (item == null || saved == null || saved.Value == null)
            {
                continue;
            }
            try
            {
                dynamic which = Convert.ChangeType(saved.Value, ((object)item.which).GetType(), CultureInfo.InvariantCulture);
                if (item.increments > 0)
                {
                    dynamic min = item.options[0];
                    dynamic max = item.options[1];
                    if (which < min) which = min;
                    if (which > max) which = max;
                    item.which = which;
                }
                else if (which >= 0 && which < item.options.Count)
                {
                    item.which = which;
                }
            }
            catch (Exception)
            {
                // unreadable value: keep the default
            }
        }
        return loaded;
    }

    public bool checkIfUSBFileExists(string folder)
    {
        return File.Exists(Path.Combine(folderPath("media", folder), fileName));
    }

    // list options of System.Byte first..last, for values that callers assign to byte
    protected static object[] byteOptions(int first, int last)
    {
        object[] values = new object[last - first + 1];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = (byte)(first + i);
        }
        return values;
    }
}
