// Stand-in back end: dashboards and pivot rows, grouped and summed from the tickets the filter selects.
namespace AuditApi;

public static class DashboardApi
{
    public static void Map(WebApplication app, Store store)
    {
    }
}
