/*
 * Renders no markup. After the first render it reads the saved "language" value from local storage
 * and starts a JavaScript DOM observer with it. _observerIsActive records that the observer was
 * started, so that DisposeAsync calls disconnectObserver only once the observer exists and at most
 * once.
 */
using Audit.UI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;


namespace Audit.UI.Shared.Components
{
    public class CustomLanguages : ComponentBase, IAsyncDisposable
    {
        [Inject] private LocalStorageService LocalStorageService { get; set; }
        [Inject] IJSRuntime JS { get; set; }
        private bool _observerIsActive = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {

        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                var lang = await LocalStorageService.GetLocalStorageItemAsync("language");
                // Set before the JS call, so if observeDOMForInputChanges throws, disposal still
                // attempts disconnectObserver.
                _observerIsActive = true;
                await JS.InvokeVoidAsync("observeDOMForInputChanges", lang);

                StateHasChanged();
            }
        }

        public async ValueTask DisposeAsync()
        {
            if (_observerIsActive)
            {
                await JS.InvokeVoidAsync("disconnectObserver");
                _observerIsActive = false;
            }
        }
    }
}
