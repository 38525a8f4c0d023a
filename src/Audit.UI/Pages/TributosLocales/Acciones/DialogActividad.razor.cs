/*
 * Emits one style block that widens Radzen dialogs, lays out form columns and replaces native
 * checkboxes with custom-drawn ones; BuildRenderTree adds no other markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.Extensions.Localization;
using Radzen;
using Radzen.Blazor;
using System.Net.Http;
using System.Net.Http.Json;

namespace Audit.UI.Pages.TributosLocales
{
    public class DialogActividad : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The style element is unscoped, so the 80% .rz-dialog width applies to every Radzen
            // dialog in the document while this component is rendered. Checkboxes in
            // .checkboxes-container drop their native look for a 15px bordered box. When checked,
            // ::before fills the box with var(--verde) behind it at z-index -1, and ::after draws
            // a white tick from a 2px dot and its box-shadow copies rotated 45 degrees. A 20%
            // basis with border-box sizing fits five .form-column elements per row in a wrapping
            // flex container, padding included.
            builder.AddMarkupContent(0, "<style>\r\n    .form-check-input {\r\n        position: relative !important;\r\n        margin-top: auto !important;\r\n        margin-left: auto !important;\r\n    }\r\n\r\n    .rz-dialog {\r\n        width: 80% !important;\r\n    }\r\n\r\n    .form-group {\r\n        display: flex;\r\n        flex-wrap: wrap;\r\n    }\r\n\r\n    .checkboxes-container {\r\n        display: flex;\r\n        flex-wrap: wrap;\r\n        color: var(--gris-text);\r\n        padding: 14px 0;\r\n    }\r\n\r\n        .checkboxes-container input[type=\"checkbox\"] {\r\n            -webkit-appearance: none;\r\n            width: 15px;\r\n            height: 15px;\r\n            border: 1px solid var(--gris-text);\r\n            border-radius: 3px;\r\n            cursor: pointer;\r\n            outline: none;\r\n        }\r\n\r\n        .checkboxes-container input[type=\"checkbox\"]:checked::before {\r\n            content: \"\";\r\n            display: inline-block;\r\n            vertical-align: text-top;\r\n            width: auto;\r\n            height: auto;\r\n            background: var(--verde);\r\n            top: 0px;\r\n            left: 0px;\r\n            bottom: 0px;\r\n            right: 0px;\r\n            border-radius: 2px;\r\n            position: absolute;\r\n            z-index: -1;\r\n        }\r\n\r\n            .checkboxes-container input[type=\"checkbox\"]:checked::after {\r\n                content: \"\";\r\n                position: absolute;\r\n                left: 3px;\r\n                top: 8px;\r\n                background-color: white;\r\n                width: 2px;\r\n                height: 2px;\r\n                box-shadow: 2px 0 0 white, -2px 0 0 white, 2px -2px 0 white, 2px -4px 0 white, 2px -6px 0 white, 2px -8px 0 white;\r\n                transform: rotate(45deg);\r\n            }\r\n\r\n    .checkbox-container {\r\n        display: flex;\r\n        align-items: center;\r\n        justify-content: space-between;\r\n    }\r\n\r\n    .checkbox-container > input {\r\n        margin: 0 !important;\r\n    }\r\n\r\n    .form-column {\r\n        flex: 1 1 20%;\r\n        box-sizing: border-box;\r\n        padding: 10px;\r\n    }\r\n\r\n    #crear-actividad {\r\n        margin: 0 auto;\r\n        display: flex;\r\n    }\r\n\r\n</style>");
        }

        [Inject]
        private DialogService DialogService { get; set; }

        [Inject]
        private LanguageService LanguageService { get; set; }
    }
}
