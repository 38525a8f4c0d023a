/*
 * Renders a pill-shaped on/off switch. A transparent native checkbox covering the whole control
 * captures the clicks, and two sibling divs draw the knob and the track. Visual state comes only
 * from CSS: sibling selectors on the checkbox's :checked and :active states move the knob from a
 * red circle on the left to a green one on the right, and stretch it while pressed. The Value
 * parameter is rendered as the checked attribute and is never written by this component. A change
 * in the browser is passed unchanged to the parent's OnChange callback, so the new state reaches
 * the parent only through that ChangeEventArgs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Audit.UI.Shared.Components
{
	public class CheckBoxCustom : ComponentBase
	{
		[Parameter]
        public bool Value { get; set; }

        [Parameter]
        public EventCallback<ChangeEventArgs> OnChange { get; set; }

        /// <summary>
        /// The selectors depend on the element with id button-3 and on .knobs and .layer following
        /// the input as siblings. Reordering the markup breaks the "+" and "~" rules.
        /// </summary>
        private const string Estilos = """
            <style>
                .knobs,
                .layer {
                    position: absolute;
                    top: 0;
                    right: 0;
                    bottom: 0;
                    left: 0;
                }

                .button {
                    position: relative;
                    top: 50%;
                    width: 74px;
                    height: 36px;
                }

                    .button.r,
                    .button.r .layer {
                        border-radius: 100px;
                    }

                .checkbox {
                    position: relative;
                    width: 100%;
                    height: 100%;
                    padding: 0;
                    margin: 0;
                    opacity: 0;
                    cursor: pointer;
                    z-index: 3;
                }

                .knobs {
                    z-index: 2;
                }

                .layer {
                    width: 100%;
                    background-color: #ebf7fc;
                    transition: 0.3s ease all;
                    z-index: 1;
                }

                #button-3 .knobs:before {
                    content: " ";
                    position: absolute;
                    top: 4px;
                    left: 4px;
                    width: 29px;
                    height: 29px;
                    color: #fff;
                    font-size: 10px;
                    font-weight: bold;
                    text-align: center;
                    line-height: 1;
                    padding: 9px 4px;
                    background-color: #f44336;
                    border-radius: 50%;
                    transition: 0.3s ease all, left 0.3s cubic-bezier(0.18, 0.89, 0.35, 1.15);
                }

                #button-3 .checkbox:active + .knobs:before {
                    width: 46px;
                    border-radius: 100px;
                    transition: 0.3s ease all, left 0.3s cubic-bezier(0.18, 0.89, 0.35, 1.15);
                }

                #button-3 .checkbox:checked + .knobs:before {
                    content: " ";
                    right: 4px;
                    left: auto;
                    background-color: var(--verde);
                    transition: 0.3s ease all, left 0.3s cubic-bezier(0.18, 0.89, 0.35, 1.15);
                }

                #button-3 .checkbox:checked ~ .layer {
                    background-color: #ebf7fc;
                }
            </style>
            """;

        /// <summary>
        /// Structure: div#button-3, then the input with opacity 0 and z-index 3 on top, then .knobs
        /// with z-index 2, then .layer with z-index 1.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, Estilos);

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "button r");
            builder.AddAttribute(3, "id", "button-3");

            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "type", "checkbox");
            builder.AddAttribute(6, "class", "checkbox");
            // A true value renders the checked attribute and a false value omits it.
            builder.AddAttribute(7, "checked", Value);
            // With this component as the receiver, the callback also triggers a re-render of this
            // component after the handler runs.
            builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnCheckboxChanged));
            builder.CloseElement();

            // Must come right after the input because the CSS reaches these divs with sibling
            // combinators.
            builder.AddMarkupContent(9, "<div class=\"knobs\"></div>\n<div class=\"layer\"></div>");
            builder.CloseElement();
        }

        private async Task OnCheckboxChanged(ChangeEventArgs e)
        {
            // With no handler bound the change is dropped. The browser still toggles the box, but
            // nothing is reported.
            if (OnChange.HasDelegate)
            {
                await OnChange.InvokeAsync(e);
            }
        }
    }
}
