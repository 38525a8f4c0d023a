namespace Audit.UI.Shared.Components.DxCustom
{
    public class FilterDataRange : FilterRange<DateTime>
    {
        protected override string InputType => "date";
    }
}
