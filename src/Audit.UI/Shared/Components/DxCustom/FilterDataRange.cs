/*
 * Date version of the range filter: its inputs are of type date, and their values are written and
 * parsed with one fixed format and the invariant culture, so the user's culture never alters them.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;

namespace Audit.UI.Shared.Components.DxCustom
{
    public class FilterDataRange : FilterRange<DateTime>
    {
        /// <summary>The only format a date input takes and gives.</summary>
        private const string DateFormat = "yyyy-MM-dd";

        protected override string InputType => "date";

        protected override string FormatValue(DateTime? value) => BindConverter.FormatValue(value, DateFormat, CultureInfo.InvariantCulture);

        protected override EventCallback<ChangeEventArgs> Binder(Action<DateTime?> set, DateTime? value) =>
            EventCallback.Factory.CreateBinder(this, set, value, DateFormat, CultureInfo.InvariantCulture);
    }
}
