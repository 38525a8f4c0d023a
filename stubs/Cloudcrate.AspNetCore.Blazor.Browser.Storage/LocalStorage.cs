// Stand-in for Cloudcrate.AspNetCore.Blazor.Browser.Storage: the browser's localStorage over IJSRuntime.
using Microsoft.JSInterop;

namespace Cloudcrate.AspNetCore.Blazor.Browser.Storage;

public class LocalStorage
{
    private readonly IJSRuntime js;

    public LocalStorage(IJSRuntime js) => this.js = js;

    public ValueTask<string> GetItemAsync(string key) => js.InvokeAsync<string>("localStorage.getItem", key);

    public ValueTask SetItemAsync(string key, string value) => js.InvokeVoidAsync("localStorage.setItem", key, value);

    public ValueTask RemoveItemAsync(string key) => js.InvokeVoidAsync("localStorage.removeItem", key);
}
