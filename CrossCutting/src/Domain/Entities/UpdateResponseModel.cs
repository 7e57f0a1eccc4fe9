/*
 * Response holding an update record (id, name, version, URL, version date) plus message and error
 * text.
 */
namespace Domain.Entities;

public class UpdateResponseModel
{
    public UpdateDataModel Data { get; set; }
    public string Message { get; set; }
    public string Errors { get; set; }
}

public class UpdateDataModel
{
    public int Id { get; set; }
    public string Nome { get; set; }
    public string Versao { get; set; }
    public string Url { get; set; }
    public DateTime DataVersao { get; set; }
}
