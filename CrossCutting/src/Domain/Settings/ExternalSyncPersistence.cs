/*
 * Keeps the four Ovr settings of GlobalRules in a small JSON file under the user's roaming
 * application data folder, reading them into an existing instance and writing them back. Both
 * methods swallow every exception, so a failed load or save leaves the program running with
 * whatever values it had.
 */
using System.IO;
using System.Text.Json;
using CrossCutting.Settings;

namespace Domain.Settings;

public static class ExternalSyncPersistence
{
    private static string ConfigPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "ZenlaNorcore",
        "external_sync.json");

    /// <summary>
    /// Keys are applied one at a time in this order. ovrPorta is skipped if it is not an integer,
    /// but a wrong type in another key throws; e.g. a number in ovrHost stops reading before any
    /// key is applied.
    /// </summary>
    public static void LoadFromFile(GlobalRules rules)
    {
        try
        {
            if (!File.Exists(ConfigPath))
                return;

            string json = File.ReadAllText(ConfigPath);
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;

            if (root.TryGetProperty("ovrHost", out var host))
                rules.OvrHost = host.GetString() ?? "127.0.0.1";
            if (root.TryGetProperty("ovrPorta", out var port) && port.TryGetInt32(out int p))
                rules.OvrPorta = p;
            if (root.TryGetProperty("ovrEquipamentoId", out var equip))
                rules.OvrEquipamentoId = equip.GetString() ?? "";
            if (root.TryGetProperty("ovrHabilitado", out var hab))
                rules.OvrHabilitado = hab.GetBoolean();
        }
        catch (Exception)
        {
            // Ignore load errors - keep defaults.
        }
    }

    public static void SaveToFile(GlobalRules rules)
    {
        try
        {
            string dir = Path.GetDirectoryName(ConfigPath)!;
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);

            // Property names match the keys LoadFromFile reads, and null strings are stored as the
            // same fallbacks it uses.
            var obj = new
            {
                ovrHost = rules.OvrHost ?? "127.0.0.1",
                ovrPorta = rules.OvrPorta,
                ovrEquipamentoId = rules.OvrEquipamentoId ?? "",
                ovrHabilitado = rules.OvrHabilitado
            };
            string json = JsonSerializer.Serialize(obj);
            File.WriteAllText(ConfigPath, json);
        }
        catch (Exception)
        {
            // Ignore save errors.
        }
    }
}
