/*
 * Persists DevExpress grid layouts in local storage as JSON, then loads, resets or saves them.
 * Every method is static and reads the static fields, so a LayoutService instance must be
 * constructed first.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;


namespace Audit.UI
{
    public class LayoutService
    {
        /// <summary>
        /// Shared by all callers; each new LayoutService instance overwrites these static fields
        /// for every later call.
        /// </summary>
        private static HttpClient _client;
        private static Services.LocalStorageService _localStorageService;
        private static Radzen.DialogService _dialogService;

        public LayoutService(HttpClient client, Services.LocalStorageService localStorageService, Radzen.DialogService dialogService)
        {
            _client = client;
            _localStorageService = localStorageService;
            _dialogService = dialogService;
        }

        public static async Task LoadLayout(string itemGridConfigKey, IGrid grid)
        {
            string configJson = await _localStorageService.GetLocalStorageItemAsync(itemGridConfigKey);
            if (!string.IsNullOrEmpty(configJson))
            {
                // Uses default serializer options, so JSON property names must match the
                // GridLayout property names exactly, unlike in RestoreLayout.
                var gridLayout = JsonSerializer.Deserialize<GridLayout>(configJson); 
                if (gridLayout != null)
                {
                    grid.LoadLayout(gridLayout.Layout);
                }
            }
        }

        public static async Task RestoreLayout(string itemGridConfigKey, string defaultConfigDocsNacional, IGrid grid, Action stateHasChanged)
        {
            // The default string is stored before it is validated, so it remains stored even if
            // deserialization below fails and throws.
            await _localStorageService.RemoveLocalStorageItemAsync(itemGridConfigKey);

            await _localStorageService.SetLocalStorageItemAsync(itemGridConfigKey, defaultConfigDocsNacional);
            var gridLayout = JsonSerializer.Deserialize<GridLayout>(defaultConfigDocsNacional, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });

            // Null results or a missing Layout throw here, before the grid is touched.
            if (gridLayout == null || gridLayout.Layout == null)
            {
                throw new Exception("No se pudo deserializar el layout. Verifica la estructura JSON.");
            }

            // Exceptions thrown while the grid applies the layout are only written to the console
            // and are not rethrown.
            try
            {
                grid.LoadLayout(gridLayout.Layout);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public static async Task SaveLayout(string itemGridConfigKey, IGrid grid)
        {
            // LayoutKey is always this fixed value, whatever storage key is used.
            var newLayout = new GridLayout
            {
                LayoutKey = "LayoutDocumentos",
                Layout = grid.SaveLayout()
            };
            await _localStorageService.RemoveLocalStorageItemAsync(itemGridConfigKey);
            await _localStorageService.SetLocalStorageItemAsync(itemGridConfigKey, JsonSerializer.Serialize(newLayout, new JsonSerializerOptions { WriteIndented = true }));
            // Null localized texts become empty strings, so the 400x150 confirmation dialog still
            // opens after the layout is stored.
            await _dialogService.OpenAsync(LanguageService.NOTIFICACION ?? "", ds => builder =>
            {
                builder.AddContent(0, LanguageService.CONFIG_COLUMN_SAVE ?? "");
            }, new Radzen.DialogOptions() { Width = "400px", Height = "150px" });
        }

    }
}
