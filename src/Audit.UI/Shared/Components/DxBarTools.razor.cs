/*
 * Renders a right-aligned toolbar of DevExpress buttons for a grid page, with one optional button
 * for each callback the parent supplies. BuildRenderTree checks each callback in a fixed order and
 * hands the ones that are set to AddToolButton. AddToolButton wraps a DxButton in its own render
 * region and wires the click to the parent's callback. Button content is either localized,
 * upper-cased text from LanguageService or inline SVG markup held in constants.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Audit.UI.Shared.Components
{
    /// <summary>
    /// The parameters decide which buttons exist, so the toolbar holds between zero and five
    /// buttons.
    /// </summary>
    public class DxBarTools : ComponentBase
    {
        /// <summary>
        /// The icons are inserted with AddMarkupContent, so this SVG text is rendered as raw HTML
        /// rather than escaped text; fill="currentColor" makes each icon take the button's text
        /// color.
        /// </summary>
        private const string SaveLayoutIcon = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"1.5em\" height=\"1.5em\" viewBox=\"0 0 24 24\"><path fill=\"currentColor\" d=\"M21 11.7V7l-4-4H5c-1.1 0-2 .9-2 2v14c0 1.1.9 2 2 2h6.7c-.3-.7-.5-1.4-.6-2.2C9.9 18.4 9 17.3 9 16c0-1.7 1.3-3 3-3c.3 0 .6.1.9.2C14.2 11.8 16 11 18 11c1.1 0 2.1.2 3 .7M15 9H5V5h10zm6.7 9.6v-1l1.1-.8c.1-.1.2-.2.1-.3l-1-1.7c0-.1-.2-.1-.3-.1l-1.2.5c-.3-.2-.6-.4-.9-.5l-.2-1.3c0-.1-.1-.2-.2-.2h-2c-.2 0-.3.1-.3.2l-.2 1.3c-.3.2-.5.3-.8.5l-1.2-.5c-.1 0-.2 0-.3.1l-1 1.7c0 .1 0 .2.1.3l1.1.8v1l-1.1.8c-.1.1-.2.2-.1.3l1 1.7c.1.1.2.1.3.1l1.2-.5c.2.2.5.4.8.5l.2 1.3c.1.1.2.2.3.2h2c.1 0 .2-.1.2-.2l.2-1.3c.3-.2.5-.3.8-.5l1.2.4c.1 0 .2 0 .3-.1l1-1.7c.1-.1.1-.2 0-.2zm-3.7.9c-.8 0-1.5-.7-1.5-1.5s.7-1.5 1.5-1.5s1.5.7 1.5 1.5s-.7 1.5-1.5 1.5\"></path></svg>";

        private const string RestoreLayoutIcon = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"1.5em\" height=\"1.5em\" viewBox=\"0 0 20 20\"><path fill=\"currentColor\" d=\"M11.5 4a1.5 1.5 0 0 0-3 0zm-4 0a2.5 2.5 0 0 1 5 0h5a.5.5 0 0 1 0 1h-1.054l-.485 4.196A5.5 5.5 0 0 0 10.257 18H7.728a3 3 0 0 1-2.98-2.656L3.554 5H2.5a.5.5 0 0 1 0-1zm7 15a4.5 4.5 0 1 0 0-9a4.5 4.5 0 0 0 0 9m-.896-6.396l-.897.896h1.543A2.75 2.75 0 0 1 17 16.25v.25a.5.5 0 0 1-1 0v-.25a1.75 1.75 0 0 0-1.75-1.75h-1.543l.897.896a.5.5 0 0 1-.708.708l-1.752-1.753a.499.499 0 0 1 .002-.705l1.75-1.75a.5.5 0 0 1 .708.708\"></path></svg>";

        private const string ColumnChooserIcon = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"1.5em\" height=\"1.5em\" viewBox=\"0 0 20 20\"><path fill=\"currentColor\" d=\"M1 15a2 2 0 0 0 2 2h1a2 2 0 0 0 2-2V5a2 2 0 0 0-2-2H3a2 2 0 0 0-2 2zm2 1a1 1 0 0 1-1-1V5a1 1 0 0 1 1-1h1a1 1 0 0 1 1 1v10a1 1 0 0 1-1 1zm4-1a2 2 0 0 0 2 2h.22l.212-.845A3.17 3.17 0 0 1 9.475 16H9a1 1 0 0 1-1-1V5a1 1 0 0 1 1-1h1a1 1 0 0 1 1 1v8.943l1-1V5a2 2 0 0 0-2-2H9a2 2 0 0 0-2 2zm11-5.866V5a2 2 0 0 0-2-2h-1a2 2 0 0 0-2 2v6.943l1-1V5a1 1 0 0 1 1-1h1a1 1 0 0 1 1 1v4.003a2.88 2.88 0 0 1 1 .13m-7.02 6.243l4.83-4.83a1.87 1.87 0 1 1 2.644 2.646l-4.83 4.829a2.197 2.197 0 0 1-1.02.578l-1.498.374a.89.89 0 0 1-1.079-1.078l.375-1.498a2.18 2.18 0 0 1 .578-1.02\"></path></svg>";

        /// <summary>
        /// An unset EventCallback has HasDelegate false, so a parent that does not bind this
        /// parameter gets no button for it.
        /// </summary>
        [Parameter]
        public EventCallback SaveLayout { get; set; } = default!;

        [Parameter]
        public EventCallback RestoreLayout { get; set; } = default!;

        [Parameter]
        public EventCallback ColumnChooser { get; set; } = default!;

        [Parameter]
        public EventCallback CreateUser { get; set; } = default!;

        [Parameter]
        public EventCallback UpdatePermisos { get; set; } = default!;

        /// <summary>
        /// Provides the localized strings used as labels on the two text buttons.
        /// </summary>
        [Inject]
        private LanguageService LanguageService { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The wrapper div is rendered even when no callback is bound, leaving an empty
            // container.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-row justify-content-end section-custom-btn");
            builder.AddAttribute(2, "style", "gap: 0.5rem;");

            // The order of these checks fixes the button order from left to right: create user,
            // update permissions, save, restore, column chooser. For example, binding only
            // SaveLayout and ColumnChooser renders two icon buttons, save then chooser.
            if (CreateUser.HasDelegate)
            {
                // Each button gets its own constant sequence number from 3 to 7, so diffing keeps
                // matching buttons across renders as other buttons appear or disappear.
                AddToolButton(builder, 3, CreateUser, "Save grid",
                    content => content.AddContent(0, LanguageService.CREAR_USUARIO.ToUpper()));
            }

            if (UpdatePermisos.HasDelegate)
            {
                AddToolButton(builder, 4, UpdatePermisos, "Save grid",
                    content => content.AddContent(0, LanguageService.GUARDAR_CAMBIOS.ToUpper()));
            }

            if (SaveLayout.HasDelegate)
            {
                AddToolButton(builder, 5, SaveLayout, "Save grid",
                    content => content.AddMarkupContent(0, SaveLayoutIcon));
            }

            if (RestoreLayout.HasDelegate)
            {
                AddToolButton(builder, 6, RestoreLayout, "Restore grid",
                    content => content.AddMarkupContent(0, RestoreLayoutIcon));
            }

            if (ColumnChooser.HasDelegate)
            {
                AddToolButton(builder, 7, ColumnChooser, "Column selector",
                    content => content.AddMarkupContent(0, ColumnChooserIcon));
            }

            builder.CloseElement();
        }

        private void AddToolButton(RenderTreeBuilder builder, int sequence, EventCallback callback, string title, RenderFragment content)
        {
            // The region gives the button its own sequence-number scope, so the numbers 0 to 4
            // inside it can repeat for every button without clashing.
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxButton>(0);
            builder.AddComponentParameter(1, "CssClass", "btn btn-blanco");
            // Converts the parameterless callback into the EventCallback<MouseEventArgs> that
            // DxButton's Click takes; the parent's handler receives no mouse arguments.
            builder.AddComponentParameter(2, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, callback));
            builder.AddComponentParameter(3, "title", title);
            // The supplied fragment becomes the button's inner content, either text or icon
            // markup.
            builder.AddAttribute(4, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
