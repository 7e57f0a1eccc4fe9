/*
 * Carries a country's code, name and flag for display.
 */
using System.Windows.Media;

namespace Application.Views;

public class CountryFlagItem
{
    public ImageSource? FlagImage { get; set; }

    /// <summary>
    /// For Code "BR" and CountryName "Brazil" this gives "BR - Brazil".
    /// </summary>
    public string DisplayName => Code + " - " + CountryName;

    public string CountryName { get; set; } = string.Empty;

    public string Code { get; set; } = string.Empty;

    public string FlagPath { get; set; } = string.Empty;
}
