/*
 * Checks the notice shown for a service page. ComunicacionSII gives the administrator a "not
 * available yet" title and the employee a "not contracted" title, each with four cards. The
 * ServicioNoContratado component must render the parameters it is given into its markup.
 */
using Audit.UI.Services;
using Audit.UI.Shared.Components.NoContratado;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Audit.UI.Tests;

public class NoticeTests
{
    [Fact]
    public async Task A_service_page_says_not_available_with_its_permission_and_not_contracted_without_it()
    {
        using var backend = new Backend();
        // Both users sign in on one Backend, each with its own client and context, so the only
        // difference is the user's permissions.
        foreach (var (user, password, title) in new[] { ("admin", "Admin123!", "Servicio no disponible todavía"), ("empleado", "Empleado123!", "Servicio no contratado") })
        {
            var (client, _) = await backend.SignIn(user, password);
            using var ctx = TestSupport.Blazor(client);

            // The title is loaded asynchronously, so it is awaited before the card count is read.
            var page = ctx.Render<Audit.UI.Pages.ComunicacionSII.Index>();

            page.WaitForAssertion(() => Assert.Equal(title, page.Find("h2").TextContent));
            Assert.Equal(4, page.FindAll(".no-contratado-card").Count);
        }
    }

    [Fact]
    public void ServicioNoContratado_renders_each_card_with_its_fallback_image_text_and_subsections()
    {
        using var ctx = new BunitContext();
        var cards = new List<CardItem>
        {
            new() { ImageUrl = "images/a.webp", FallbackImageUrl = "images/a.jpg", OverlayText = "Uno", CardText = "Texto uno" },
            new() { ImageUrl = "images/b.webp", FallbackImageUrl = "images/b.jpg", OverlayText = "Dos", Subsections = { new Subsection { Text = "Sub 1" }, new Subsection { Text = "Sub 2" } } }
        };

        // Each card's img must carry an onerror that swaps to its FallbackImageUrl. OnlyVideo
        // becomes the iframe src, and the height string "32rem" becomes the inline style
        // "height:32rem;".
        var notice = ctx.Render<ServicioNoContratado>(p => p
            .Add(x => x.Title, "Servicio no contratado").Add(x => x.HeaderMessage, "Cabecera").Add(x => x.Cards, cards)
            .Add(x => x.OnlyVideo, "https://video.example/embed/1").Add(x => x.SectionCol2BottomImageUrl, "images/c.webp")
            .Add(x => x.SectionCol2BottomImageHeigth, "32rem"));

        var rendered = notice.FindAll(".no-contratado-card");
        Assert.Equal(2, rendered.Count);
        Assert.Contains("this.src='images/a.jpg'", rendered[0].QuerySelector("img").GetAttribute("onerror"));
        Assert.Equal("Uno", rendered[0].QuerySelector(".no-contratado-overlay").TextContent);
        Assert.Equal("Texto uno", rendered[0].QuerySelector("p").TextContent);
        // Only the second card has subsections, and each of them renders as an li in the given
        // order.
        Assert.Equal(new[] { "Sub 1", "Sub 2" }, rendered[1].QuerySelectorAll("li").Select(li => li.TextContent));
        Assert.Equal("https://video.example/embed/1", notice.Find("iframe").GetAttribute("src"));
        Assert.Equal("height:32rem;", notice.Find(".no-contratado-col2 img").GetAttribute("style"));
    }
}
