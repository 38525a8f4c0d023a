namespace Audit.UI.Shared.Utilities;

/// <summary>
/// The query filter that every data page shares (one scoped instance): the chosen companies,
/// dates, employee text and incidence type.
/// </summary>
public class Filter
{
    private bool initialized;

    public IList<int> customers { get; set; } = new List<int>();
    public DateTime Desde { get; set; }
    public DateTime Hasta { get; set; }
    public string Employee { get; set; }
    public int incidenceID { get; set; }

    public bool AllowQuery => customers != null && customers.Any() && Desde <= Hasta;

    public Task InitializeAsync()
    {
        if (!initialized)
        {
            Hasta = DateTime.Today;
            Desde = new DateTime(Hasta.Year, Hasta.Month, 1);
            initialized = true;
        }
        return Task.CompletedTask;
    }
}
