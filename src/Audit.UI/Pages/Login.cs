/*
 * Holds two routed pages shown in EmptyLayout. Login renders a form whose user and password inputs
 * write into fields on every keystroke. Submitting runs SignIn, which checks both fields, asks
 * LoginService.GetNewToken for a token and passes it to LoginService.Login, then goes to the root
 * only when both steps succeed; otherwise it sets the error shown under the button. Logout calls
 * LoginService.Logout when it initializes and sends the user to Login.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Audit.UI.Pages
{
    [Route("/Login")]
    [Layout(typeof(EmptyLayout))]
    public class Login : ComponentBase
    {
        [Inject] private ILoginService LoginService { get; set; }
        [Inject] private NavigationManager UriHelper { get; set; }
        [Inject] private LanguageService LanguageService { get; set; }

        private string usuario = "";
        private string password = "";
        private string error;
        private bool busy;

        /// <summary>
        /// error is cleared first, so an earlier message disappears on the render that follows this
        /// attempt. Empty or whitespace-only input stops here, before any service call.
        /// </summary>
        private async Task SignIn()
        {
            error = null;
            if (string.IsNullOrWhiteSpace(usuario) || string.IsNullOrWhiteSpace(password))
            {
                error = "Introduzca usuario y contraseña.";
                return;
            }
            // While the token request runs, busy disables the submit button. It is reset before
            // the result is checked, so the button is enabled again both after a failure and
            // before navigation.
            busy = true;
            var result = await LoginService.GetNewToken(usuario, password);
            busy = false;
            // A null token result and a false Login give the same message, so the page does not
            // reveal which step failed.
            if (result == null || !await LoginService.Login(result.Token))
            {
                error = "Usuario o contraseña incorrectos.";
                return;
            }
            UriHelper.NavigateTo("/");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(0, "Login")));
            builder.CloseComponent();

            builder.OpenElement(2, "form");
            builder.AddAttribute(3, "class", "login-container");
            // SignIn is an EventCallback on this component, and the preventDefault on onsubmit
            // stops the browser's own form post. Submitting therefore runs SignIn without
            // reloading the page.
            builder.AddAttribute(4, "onsubmit", EventCallback.Factory.Create(this, SignIn));
            builder.AddEventPreventDefaultAttribute(5, "onsubmit", true);
            builder.AddMarkupContent(6, "<h2>Audit</h2>");
            AddInput(builder, 7, "text", LanguageService.USUARIO, usuario, v => usuario = v);
            AddInput(builder, 8, "password", LanguageService.CONTRASEÑA, password, v => password = v);
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "type", "submit");
            builder.AddAttribute(11, "class", "btn btn-azul");
            // A false value omits the disabled attribute entirely, since Blazor drops boolean
            // attributes that are false.
            builder.AddAttribute(12, "disabled", busy);
            builder.AddContent(13, "Login");
            builder.CloseElement();
            if (error != null)
            {
                builder.OpenElement(14, "p");
                builder.AddAttribute(15, "class", "login-error");
                builder.AddContent(16, error);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// The input's name is "password" for the password type and "usuario" for any other type.
        /// CreateBinder on oninput sends each keystroke through the setter, so usuario and password
        /// already hold the typed text when the form submits.
        /// </summary>
        private void AddInput(RenderTreeBuilder builder, int sequence, string type, string placeholder, string value, Action<string> set)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", type);
            builder.AddAttribute(2, "placeholder", placeholder);
            builder.AddAttribute(3, "name", type == "password" ? "password" : "usuario");
            builder.AddAttribute(4, "value", value);
            builder.AddAttribute(5, "oninput", EventCallback.Factory.CreateBinder(this, set, value));
            builder.CloseElement();
            builder.CloseRegion();
        }
    }

    /// <summary>
    /// Does all its work in OnInitializedAsync and renders nothing of its own. "Login" is a
    /// relative path, so NavigateTo resolves it against the app's base URI.
    /// </summary>
    [Route("/Logout")]
    [Layout(typeof(EmptyLayout))]
    public class Logout : ComponentBase
    {
        [Inject] private ILoginService LoginService { get; set; }
        [Inject] private NavigationManager UriHelper { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await LoginService.Logout();
            UriHelper.NavigateTo("Login");
        }
    }
}
