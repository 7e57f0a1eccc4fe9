namespace Domain.Entities;

public class CountryFlag
{
    public string CountryName { get; set; } = string.Empty;
    public string FlagFileName { get; set; } = string.Empty;
    public string Code { get; set; } = string.Empty;

    /// <summary>
    /// Código + nome do país. Use esta propriedade em telas (ex: ListBox/TreeView).
    /// </summary>
    public string DisplayName => Code + " - " + CountryName;
}
