namespace Audit.Model;

public class PDF
{
    public int id { get; set; }
    public string base64 { get; set; }
}
