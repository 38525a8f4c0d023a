/*
 * Shows a drop-down of the supported cultures, es-ES and en-US, and switches the app's culture
 * when the user picks a different one. Selecting an option goes through a bind-style change
 * handler into the Culture setter. The setter stores the culture name through the JavaScript
 * function blazorCulture.set and then reloads the current URL, so the app starts again under the
 * new culture. Choosing the culture that is already current does nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Globalization;

namespace Audit.UI.Shared.Components
{
	public class CultureSwitcher : ComponentBase
	{
        /// <summary>
        /// These are the only options listed. A current culture outside this array still binds, but
        /// no option matches it.
        /// </summary>
        private System.Globalization.CultureInfo[] supportedCultures = new[]
        {
            new System.Globalization.CultureInfo("es-ES"),
            new System.Globalization.CultureInfo("en-US")
        };
        [Inject]
        NavigationManager NavigationManager { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        private CultureInfo Culture
        {
            get => CultureInfo.CurrentCulture;
            set
            {
                // The cast to IJSInProcessRuntime needs a runtime that supports synchronous
                // interop. forceLoad makes a full page reload rather than client-side navigation,
                // so the new culture is picked up at startup.
                if (CultureInfo.CurrentCulture != value)
                {
                    ((IJSInProcessRuntime)JSRuntime).InvokeVoid(
                        "blazorCulture.set", value.Name);
                    NavigationManager.NavigateTo(
                        NavigationManager.Uri, forceLoad: true);
                }
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "select");
            builder.AddAttribute(1, "value", BindConverter.FormatValue(Culture, culture: null));
            // The binder converts the selected option's string value back into a CultureInfo
            // before assigning it to Culture.
            builder.AddAttribute(2, "onchange", EventCallback.Factory.CreateBinder<CultureInfo>(this, selected => Culture = selected, Culture, culture: null));
            // Marks "value" as the attribute the browser updates, so Blazor keeps its diff
            // consistent with the user's selection.
            builder.SetUpdatesAttributeName("value");

            foreach (var culture in supportedCultures)
            {
                builder.OpenElement(3, "option");
                builder.AddAttribute(4, "value", culture);
                builder.AddContent(5, culture.DisplayName);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

    }
}
