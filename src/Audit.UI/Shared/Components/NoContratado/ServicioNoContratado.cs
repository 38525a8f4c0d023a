/*
 * Builds the notice's markup in code with fixed sequence numbers and leaves out each optional part
 * whose value is empty: the video when OnlyVideo is blank, a card's text and list when absent, and
 * the whole second column when it has no image or text. Every image goes through AddImage, which
 * draws nothing without a URL and otherwise switches to the fallback image if the first one fails
 * to load.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Audit.UI.Shared.Components.NoContratado
{
    /// <summary>
    /// The notice shown in place of a service's data: a title, a header message, an optional video,
    /// the service's cards and a second column with its images and text.
    /// </summary>
    public class ServicioNoContratado : ComponentBase
    {
        [Parameter] public string Title { get; set; }
        [Parameter] public string HeaderMessage { get; set; }
        /// <summary>
        /// Used as the src of an iframe when not empty.
        /// </summary>
        [Parameter] public string OnlyVideo { get; set; }
        [Parameter] public List<CardItem> Cards { get; set; }
        [Parameter] public string SectionCol2ImageUrl { get; set; }
        [Parameter] public string SectionCol2FallbackImageUrl { get; set; }
        [Parameter] public string SectionCol2OverlayText { get; set; }
        [Parameter] public string SectionCol2Text { get; set; }
        [Parameter] public string SectionCol2BottomImageUrl { get; set; }
        [Parameter] public string SectionCol2BottomFallbackImageUrl { get; set; }
        /// <summary>
        /// A CSS height text for the bottom image, written into its style only when given.
        /// </summary>
        [Parameter] public string SectionCol2BottomImageHeigth { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "no-contratado");
            builder.OpenElement(2, "h2");
            builder.AddContent(3, Title);
            builder.CloseElement();
            builder.OpenElement(4, "p");
            builder.AddAttribute(5, "class", "no-contratado-header");
            builder.AddContent(6, HeaderMessage);
            builder.CloseElement();

            if (!string.IsNullOrEmpty(OnlyVideo))
            {
                builder.OpenElement(7, "iframe");
                builder.AddAttribute(8, "class", "no-contratado-video");
                builder.AddAttribute(9, "src", OnlyVideo);
                builder.AddAttribute(10, "allowfullscreen", true);
                builder.CloseElement();
            }

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "no-contratado-body");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "no-contratado-cards");
            // A null Cards renders an empty card area rather than throwing.
            foreach (var card in Cards ?? new List<CardItem>())
            {
                // Sequence numbers repeat on each pass of the loop, as Blazor expects for elements
                // built in a loop.
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "no-contratado-card");
                // Card images get an overlay but no set height.
                AddImage(builder, 17, card.ImageUrl, card.FallbackImageUrl, card.OverlayText, null);
                if (!string.IsNullOrEmpty(card.CardText))
                {
                    builder.OpenElement(18, "p");
                    builder.AddContent(19, card.CardText);
                    builder.CloseElement();
                }
                // A null Subsections makes the comparison false, so no empty list is drawn.
                if (card.Subsections?.Count > 0)
                {
                    builder.OpenElement(20, "ul");
                    foreach (var subsection in card.Subsections)
                    {
                        builder.OpenElement(21, "li");
                        builder.AddContent(22, subsection.Text);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            // Overlay and fallback texts alone don't open the column. Once it is open, the text
            // paragraph is drawn even when SectionCol2Text is empty.
            if (!string.IsNullOrEmpty(SectionCol2ImageUrl) || !string.IsNullOrEmpty(SectionCol2Text) || !string.IsNullOrEmpty(SectionCol2BottomImageUrl))
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "no-contratado-col2");
                AddImage(builder, 25, SectionCol2ImageUrl, SectionCol2FallbackImageUrl, SectionCol2OverlayText, null);
                builder.OpenElement(26, "p");
                builder.AddContent(27, SectionCol2Text);
                builder.CloseElement();
                // The bottom image takes the height and no overlay, the reverse of the top one.
                AddImage(builder, 28, SectionCol2BottomImageUrl, SectionCol2BottomFallbackImageUrl, null, SectionCol2BottomImageHeigth);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private static void AddImage(RenderTreeBuilder builder, int sequence, string url, string fallback, string overlay, string height)
        {
            if (string.IsNullOrEmpty(url)) return;
            // Its own region lets the helper number from 0 on every call without clashing with the
            // caller's numbers.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "no-contratado-image");
            builder.OpenElement(2, "img");
            builder.AddAttribute(3, "src", url);
            // Clearing onerror first means a fallback that also fails doesn't trigger the handler
            // again.
            builder.AddAttribute(4, "onerror", $"this.onerror=null;this.src='{fallback}';");
            // Attribute 5 is skipped when there is no height; the gap in sequence numbers is
            // allowed.
            if (!string.IsNullOrEmpty(height)) builder.AddAttribute(5, "style", $"height:{height};");
            builder.CloseElement();
            // The overlay text sits in a span after the image, inside the same wrapper.
            if (!string.IsNullOrEmpty(overlay))
            {
                builder.OpenElement(6, "span");
                builder.AddAttribute(7, "class", "no-contratado-overlay");
                builder.AddContent(8, overlay);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
