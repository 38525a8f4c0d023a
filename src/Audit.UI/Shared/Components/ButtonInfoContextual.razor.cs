/*
 * Draws a small white info icon in the top-right corner of its nearest positioned ancestor and
 * shows the Text parameter as a tooltip while the pointer is over it. The tooltip is plain CSS.
 * The stylesheet is emitted with every instance, and the hover rule on .info grows the .extra-info
 * span from zero width and display none to a 350px inline block. The Right parameter is turned
 * into the inline style Posicion in OnParametersSet, so it is recalculated before each render that
 * follows a parameter update. That inline style decides whether the tooltip opens to the right of
 * the icon or toward the left.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Audit.UI.Shared.Components
{
	public class ButtonInfoContextual : ComponentBase
	{
		[Parameter]
        public string Text { get; set; }
        [Parameter]
        public bool Right { get; set; } = true;
        /// <summary>
        /// Not a parameter: OnParametersSet overwrites any value set from outside.
        /// </summary>
        public string Posicion { get; set; }

        /// <summary>
        /// The max-width 1600px rule targets the span with id "test" and uses !important. On
        /// narrower screens it therefore overrides the non-important inline "left: -1px" that Right
        /// = true produces, and the tooltip is anchored from the right at 300px wide instead.
        /// </summary>
        private const string Estilos = """
            <style>
                #button-contextual-container * {
                    transition: all .2s ease;
                }

                #button-contextual-container {
                    padding: 0px 5px;
                }

                .extra-info {
                    display: none;
                    line-height: 30px;
                    font-size: 12px;
                    position: absolute;
                    top: -6px;
                    width: 0;
                    overflow: hidden;
                    border-radius: 15px;
                    z-index: 1;
                    background: var(--azul-claro);
                    border: 1px solid var(--verde);
                    color: white;
                }

                .info:hover .extra-info {
                    display: inline-block;
                    width: 350px;
                    padding: 8px 2rem 8px 2rem;
                    background-color: var(--azul-claro);
                    border: none;
                    line-height: 19px;
                }

                .info {
                    font-size: 20px;
                    padding-left: 5px;
                    width: 20px;
                    border-radius: 8px;
                    position: relative;
                }

                .octicon--info-16 {
                    display: inline-block;
                    width: 1.5em;
                    height: 1.5em;
                    background-repeat: no-repeat;
                    background-size: 100% 100%;
                    background-image: url("data:image/svg+xml,%3Csvg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 16 16'%3E%3Cpath fill='white' d='M0 8a8 8 0 1 1 16 0A8 8 0 0 1 0 8m8-6.5a6.5 6.5 0 1 0 0 13a6.5 6.5 0 0 0 0-13M6.5 7.75A.75.75 0 0 1 7.25 7h1a.75.75 0 0 1 .75.75v2.75h.25a.75.75 0 0 1 0 1.5h-2a.75.75 0 0 1 0-1.5h.25v-2h-.25a.75.75 0 0 1-.75-.75M8 6a1 1 0 1 1 0-2a1 1 0 0 1 0 2'/%3E%3C/svg%3E");
                }

                @media (max-width: 1600px) {
                    #test {
                        width: 300px;
                        right: -10px !important;
                        left: auto !important;
                    }
                }
            </style>
            """;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, Estilos);

            builder.OpenElement(1, "div");
            // The wrapper is absolutely positioned, so the host element must be positioned for the
            // icon to land in its corner.
            builder.AddAttribute(2, "style", "position: absolute; top: 0.5rem; right: 0.5rem;");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "id", "button-contextual-container");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "info");
            // The icon has z-index 2 and the tooltip has z-index 1, so the icon stays visible on
            // top of the expanded tooltip.
            builder.AddMarkupContent(7, "<span class=\"octicon--info-16\" style=\"position: absolute;z-index: 2;\"></span>");

            builder.OpenElement(8, "span");
            builder.AddAttribute(9, "id", "test");
            builder.AddAttribute(10, "class", "extra-info");
            builder.AddAttribute(11, "style", Posicion);
            builder.AddContent(12, Text);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override void OnParametersSet()   // se ejecuta aantes de renderizar
        {
            // Right = true gives "left: -1px;", so the tooltip starts at the icon and extends
            // rightwards. Right = false gives "right: -10px !important;", which anchors it from
            // the right edge and extends it leftwards.
            Posicion = Right ? "left: -1px;" : "right: -10px !important;";
            StateHasChanged();
        }

    }
}
