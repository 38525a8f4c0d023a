/*
 * FilterRange<T> is a grid column's filter menu built in code. On start it refills From and To
 * from a between filter already on the column, then renders two inputs bound to them and two
 * buttons; only OK or X change the column's filter. Subclasses choose the input type and may
 * replace how values are shown and parsed, while FilterIntRange keeps the defaults over decimal
 * with number inputs.
 */
using DevExpress.Blazor;
using DevExpress.Data.Filtering;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Audit.UI.Shared.Components.DxCustom
{
    /// <summary>A column's filter menu with two inputs that keep the rows whose value lies between them.</summary>
    public abstract class FilterRange<T> : ComponentBase where T : struct
    {
        /// <summary>
        /// Supplied by the grid; assigning its FilterCriteria is what filters the column.
        /// </summary>
        [Parameter] public GridDataColumnFilterMenuTemplateContext FilterContext { get; set; }

        protected T? From { get; set; }
        protected T? To { get; set; }

        protected abstract string InputType { get; }

        protected virtual string FormatValue(T? value) => BindConverter.FormatValue(value)?.ToString();

        protected virtual EventCallback<ChangeEventArgs> Binder(Action<T?> set, T? value) => EventCallback.Factory.CreateBinder(this, set, value);

        protected override void OnInitialized()
        {
            if (FilterContext?.FilterCriteria is BetweenOperator between)
            {
                From = (T?)between.Begin;
                To = (T?)between.End;
            }
        }

        /// <summary>
        /// With both inputs empty the filter is removed; otherwise the range is built on the
        /// column's field name, with either end possibly null.
        /// </summary>
        private void Apply() => FilterContext.FilterCriteria = From == null && To == null
            ? null
            : new BetweenOperator(FilterContext.DataColumn.FieldName, From, To);

        private void Clear()
        {
            From = To = null;
            FilterContext.FilterCriteria = null;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "filter-range");
            // The lambdas are the setters that Binder calls when an input's text changes.
            AddInput(builder, 2, From, value => From = value);
            AddInput(builder, 3, To, value => To = value);
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "type", "button");
            builder.AddAttribute(6, "class", "btn btn-azul");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Apply));
            builder.AddContent(8, "OK");
            builder.CloseElement();
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "type", "button");
            builder.AddAttribute(11, "class", "btn btn-blanco");
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Clear));
            builder.AddContent(13, "X");
            builder.CloseElement();
            builder.CloseElement();
        }

        private void AddInput(RenderTreeBuilder builder, int sequence, T? value, Action<T?> set)
        {
            // A region gives AddInput's elements their own sequence numbers, so both inputs can
            // reuse 0 to 3 without confusing the diff.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", InputType);
            builder.AddAttribute(2, "value", FormatValue(value));
            // Binder parses the typed text into T? and hands it to set.
            builder.AddAttribute(3, "onchange", Binder(set, value));
            builder.CloseElement();
            builder.CloseRegion();
        }
    }

    public class FilterIntRange : FilterRange<decimal>
    {
        protected override string InputType => "number";
    }
}
