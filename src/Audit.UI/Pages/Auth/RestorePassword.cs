/*
 * Renders a password-reset page for a token taken from the URL, hand-building the Blazor render
 * tree instead of using markup. On initialization the token is checked through the login service,
 * and the result decides whether the form or an invalid-token message is drawn. The form binds
 * both password fields to one shared model, validates it with data annotations, and on a valid
 * submit sends the token and new password to the login service. Both the token check and a
 * successful reset navigate to the login page.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Audit.UI.Pages.Auth
{
    [Route("/resetpassword/{token}")]
    public class RestorePassword : ComponentBase
    {
        [Parameter]
        public string Token { get; set; }

        [Inject]
        private LanguageService LanguageService { get; set; }

        [Inject]
        private ILoginService loginService { get; set; }

        [Inject]
        private NavigationManager uriHelper { get; set; }

        /// <summary>
        /// Single model instance passed to EditForm as Model and written by the input callbacks;
        /// replacing it would detach the form's edit context from the fields.
        /// </summary>
        private RestoreInfo restoreInfo = new RestoreInfo();

        /// <summary>
        /// Starts false, so until the token check finishes the page renders the invalid-token
        /// branch.
        /// </summary>
        private bool isValidToken;

        /// <summary>
        /// Gates only the submit button: matching, non-empty text such as "abc" and "abc" enables
        /// it, while the six-character minimum is enforced by the annotations, which decide whether
        /// OnValidSubmit fires.
        /// </summary>
        private bool IsFormValid => restoreInfo.NewPassword == restoreInfo.ConfirmPassword && !string.IsNullOrEmpty(restoreInfo.NewPassword) && !string.IsNullOrEmpty(restoreInfo.ConfirmPassword);

        private class RestoreInfo
        {

            [Required]
            [MinLength(6, ErrorMessage = "La contraseña debe tener al menos 6 caracteres.")]
            public string NewPassword { get; set; }

            [Required]
            [System.ComponentModel.DataAnnotations.Compare(nameof(NewPassword), ErrorMessage = "Las contraseñas no coinciden.")]
            public string ConfirmPassword { get; set; }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (isValidToken)
            {
                builder.OpenElement(0, "h3");
                builder.AddContent(1, LanguageService.RESTABLECER_CONTRASEÑA);
                builder.CloseElement();

                builder.OpenComponent<EditForm>(2);
                builder.AddAttribute(3, "Model", restoreInfo);
                // OnValidSubmit is raised only when the DataAnnotationsValidator inside the form
                // finds no errors.
                builder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SubmitRestorePassword));
                // The lambda ignores the supplied EditContext and returns the RenderFormContent
                // method as the form's fragment.
                builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(6, "p");
                builder.AddContent(7, LanguageService.TOKEN_INVALIDO);
                builder.CloseElement();
            }
        }

        private void RenderFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();

            builder.OpenComponent<ValidationSummary>(1);
            builder.CloseComponent();

            // Regions give each RenderPasswordGroup call its own sequence-number scope, letting
            // both reuse numbers 0–13 without clashing.
            builder.OpenRegion(2);
            RenderPasswordGroup(builder, "newPassword", LanguageService.NUEVA_CONTRASEÑA,
                restoreInfo.NewPassword, value => restoreInfo.NewPassword = value, () => restoreInfo.NewPassword);
            builder.CloseRegion();

            builder.OpenRegion(3);
            RenderPasswordGroup(builder, "confirmPassword", LanguageService.CONFIRMAR_CONTRASEÑA,
                restoreInfo.ConfirmPassword, value => restoreInfo.ConfirmPassword = value, () => restoreInfo.ConfirmPassword);
            builder.CloseRegion();

            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "type", "submit");
            builder.AddAttribute(6, "class", "btn btn-primary");
            // Recomputed on every render, so the button re-enables as soon as the bound values
            // match.
            builder.AddAttribute(7, "disabled", !IsFormValid);
            builder.AddContent(8, LanguageService.RESTABLECER_CONTRASEÑA);
            builder.CloseElement();
        }

        /// <summary>
        /// The same value expression feeds the InputText binding and the ValidationMessage, so both
        /// refer to one field of the edit context.
        /// </summary>
        private void RenderPasswordGroup(RenderTreeBuilder builder, string fieldId, string labelText, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");

            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "for", fieldId);
            builder.AddContent(4, labelText);
            builder.CloseElement();

            builder.OpenComponent<InputText>(5);
            builder.AddAttribute(6, "type", "password");
            builder.AddAttribute(7, "Class", "form-control");
            builder.AddAttribute(8, "placeholder", labelText);
            builder.AddAttribute(9, "Value", value);
            // The callback is created with this component as receiver, so each change triggers a
            // re-render that refreshes IsFormValid.
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddAttribute(11, "ValueExpression", valueExpression);
            builder.CloseComponent();

            builder.OpenComponent<ValidationMessage<string>>(12);
            builder.AddAttribute(13, "For", valueExpression);
            builder.CloseComponent();

            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Awaiting here lets an initial render happen before the result arrives.
            isValidToken = await loginService.ValidateTokenRestorePassword(Token);
            if (!isValidToken)
            {
                // Token inválido, redirige a la página de inicio de sesión
                uriHelper.NavigateTo("Login");
            }
        }

        private async Task SubmitRestorePassword()
        {
            // Repeats the equality check before calling the service; when ResetPassword returns
            // false the page stays as it is and shows nothing new.
            if (restoreInfo.NewPassword == restoreInfo.ConfirmPassword)
            {
                if (await loginService.ResetPassword(Token, restoreInfo.NewPassword))
                    uriHelper.NavigateTo("Login");
            }

        }
    }
}
