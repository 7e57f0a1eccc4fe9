/*
 * Converts JoystickConfiguration to and from JSON without throwing: a serialization failure gives
 * an empty string, and blank, null-valued or unreadable JSON deserializes to a new default
 * configuration.
 */
using System.Text.Json;
using Domain.Entities;

namespace Domain.Settings;

public static class JoystickConfigSerializer
{
    public static string Serializar(JoystickConfiguration configuracao)
    {
        try
        {
            return JsonSerializer.Serialize(configuracao);
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public static JoystickConfiguration? Desserializar(string json)
    {
        // An empty result from Serializar lands here and yields defaults.
        if (string.IsNullOrWhiteSpace(json)) return new JoystickConfiguration();
        try
        {
            return JsonSerializer.Deserialize<JoystickConfiguration>(json) ?? new JoystickConfiguration();
        }
        catch (Exception)
        {
            return new JoystickConfiguration();
        }
    }
}
