// Stand-in for Syncfusion.Blazor's Theme: the names of the component themes.
namespace Syncfusion.Blazor;

public enum Theme { Bootstrap5, Material, Fluent, Tailwind }
