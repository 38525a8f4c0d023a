namespace Audit.Model;

/// <summary>The answer of GET Pdf?id= as DocumentService.GetDocumentoAsync reads it; no caller reads its members.</summary>
public class PDF
{
}
