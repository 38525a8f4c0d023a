/*
 * Shows a page for a service the customer has not contracted by handing all content to the
 * ServicioNoContratado component. The render tree is built in code: localized strings from the
 * injected LanguageService, image paths paired with fallback paths, and three cards go into the
 * child's parameters. Nothing is kept between renders.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Audit.UI.Shared.Components.NoContratado;

namespace Audit.UI.Pages.Audit_Analytics
{
    public  class AuditNoContratado: Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// Filled in by the framework before rendering; every string is read from it at render
        /// time.
        /// </summary>
        [Inject]
        private LanguageService LanguageService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A new list is built on each render. The third card sets Subsections instead of
            // CardText.
            var cards = new List<CardItem>
            {
                new CardItem
                {
                    ImageUrl = "images/busin.webp",
                    FallbackImageUrl = "images/busin.jpg",
                    OverlayText = LanguageService.INTEGRACION_CON_APPS,
                    CardText = LanguageService.AUDIT_NO_CONTRATADO_TEXT1
                },
                new CardItem
                {
                    ImageUrl = "images/Alerta_pc.webp",
                    FallbackImageUrl = "images/Alerta_pc.jpg",
                    OverlayText = LanguageService.ANALISIS_GASTOS,
                    CardText = LanguageService.AUDIT_NO_CONTRATADO_TEXT2
                },
                new CardItem
                {
                    ImageUrl = "images/laptop-control.webp",
                    FallbackImageUrl = "images/laptop-control.jpg",
                    OverlayText = LanguageService.IDENTIFICACION_INCIDENCIAS,
                    Subsections = new List<Subsection>
                    {
                        new Subsection { Text = LanguageService.VALIDACION_DATOS_Y_DOCUMENTOS },
                        new Subsection { Text = LanguageService.DETECCION_INCIDENCIAS },
                        new Subsection { Text = LanguageService.REPORTE_AL_CLIENTE }
                    }
                }
            };

            // The sequence numbers 0 to 9 are literal constants so Blazor's diffing can match each
            // parameter across renders; don't compute or reorder them.
            builder.OpenComponent<ServicioNoContratado>(0);
            // Parameter names are plain strings matched at runtime against ServicioNoContratado's
            // parameters, so a renamed or misspelled name fails only when the page renders.
            builder.AddComponentParameter(1, "Title", LanguageService.SERVICIO_NO_CONTRATADO);
            builder.AddComponentParameter(2, "HeaderMessage", LanguageService.AUDIT_NO_CONTRATADO_TEXT3);
            builder.AddComponentParameter(3, "SectionCol2ImageUrl", "images/teclado-white.webp");
            builder.AddComponentParameter(4, "SectionCol2FallbackImageUrl", "images/teclado-white.jpg");
            builder.AddComponentParameter(5, "SectionCol2OverlayText", LanguageService.PLATAFORMA_GESTION);
            builder.AddComponentParameter(6, "SectionCol2Text", LanguageService.AUDIT_NO_CONTRATADO_TEXT4);
            builder.AddComponentParameter(7, "SectionCol2BottomImageUrl", "images/Ordenador.webp");
            builder.AddComponentParameter(8, "SectionCol2BottomFallbackImageUrl", "images/Ordenador.png");
            builder.AddComponentParameter(9, "Cards", cards);
            // Must pair with the OpenComponent above, or the render tree is left unbalanced.
            builder.CloseComponent();
        }
    }
}
