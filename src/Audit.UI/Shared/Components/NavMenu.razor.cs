/*
 * Runs a collapsible navigation sidebar. One flag, collapseNavMenu, drives every layout property
 * (CSS class, icon, width, logo, login-link display). A dictionary keyed by menu item Id records
 * which submenus are open. OnInitializedAsync builds a fixed menu tree up to three levels deep and
 * seeds closed entries for parent items. It then awaits the user's info, and the admin item's
 * visibility predicate depends on the role read there.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Audit.UI.Resources;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using Audit.UI.Services;
using System.Net.Http.Json;


namespace Audit.UI.Shared.Components
{
    public partial class NavMenu
    {
        /// <summary>
        /// Defaults to false, so the sidebar first renders expanded: 280px wide, full logo, login
        /// link shown as block.
        /// </summary>
        private bool collapseNavMenu;
        private List<MenuItem>? menuItems;
        private bool Access = false;

        [Inject]
        private LanguageService LanguageService { get; set; }

        [Inject]
        private IStringLocalizer<Resource> Localizer { get; set; }

        [Inject]
        private UserInfoService UserInfoService { get; set; }

        [Inject]
        NavigationManager UriHelper { get; set; }

        /// <summary>
        /// True means the submenu with that Id is open. Ids missing from the dictionary are created
        /// by ToggleSubMenu rather than looked up.
        /// </summary>
        private Dictionary<string, bool> showSubMenu = new Dictionary<string, bool>();

        private Task<AuthenticationState>? authenticationState { get; set; }

        private string NavMenuCssClass
            => collapseNavMenu ? "nav-contenedor " : "nav-contenedor menu-open";

        private string IconMenu
            => collapseNavMenu ? "oi-expand-left" : "oi-expand-right";

        private string SizeSidebar
            => collapseNavMenu ? "85px" : "280px";


        private string IconWidth
            => collapseNavMenu ? "3rem" : "100%";
        private string NameLogo
            => collapseNavMenu ? "logo-croped.webp" : "logo_misatra_service_white.webp";

        private string TextLinkLogin
            => collapseNavMenu ? "none" : "block";

        private void ToggleNavMenu()
        {
            // Collapsing also clears every open submenu, including the keys seeded at
            // initialization. Expanding again leaves them all closed.
            collapseNavMenu = !collapseNavMenu;

            if (collapseNavMenu)
            {
                showSubMenu.Clear();
            }
        }
        private void ToggleSubMenu(string itemId)
        {
            // After Clear, or for an Id that was never seeded, the first toggle takes the
            // missing-key branch and opens the submenu. A seeded "recIVA" goes from false to true,
            // then back to false on the next call.
            if (showSubMenu.ContainsKey(itemId))
            {
                showSubMenu[itemId] = !showSubMenu[itemId];
            }
            else
            {
                showSubMenu[itemId] = true;
            }

        }

        protected override async Task OnInitializedAsync()
        {
            bool esAdmin = false;

            // Nests three levels: Recuperación IVA contains Gastos de viaje, which contains the
            // domestic and international items. Some entries pass an extra predicate; "audit" and
            // "tributos" pass one that always returns true.
            menuItems = new List<MenuItem>
            {
                new MenuItem("home", "/", "oi-home", LanguageService.INICIO),
                new MenuItem("recIVA", "/recuperacion-iva", "moneygram icon-class", LanguageService.RECUPERACION_IVA)
                {
                    SubmenuItems = new List<MenuItem>
                    {
                        new MenuItem("gastoViaje", "/recuperacion-iva/gastos-viaje", "icon-maleta icon-class", LanguageService.GASTOS_VIAJE)
                        {
                            SubmenuItems = new List<MenuItem>
                            {
                                new MenuItem("ivaNacional", "/recuperacion-iva/nacional", "game-icons--spain icon-class", LanguageService.IVA_DOMESTICO),
                                new MenuItem("ivaInter", "/recuperacion-iva/internacional", "oi-globe", LanguageService.IVA_INTERNACIONAL),

                            }
                        },
                        new MenuItem("ccpp", "/recuperacion-iva/ccpp", "building-solid icon-class", LanguageService.COMUNIDADES),
                        new MenuItem("facturasAgua", "/recuperacion-iva/water-bills", "gota-agua icon-class", LanguageService.FACTURAS_DE_AGUA)
                    }
                },
                new MenuItem("audit", "/audit", "icon-class icon-finance", LanguageService.AUDIT_ANALYTICS, () => true)
                {
                    SubmenuItems = new List<MenuItem>
                    {
                        new MenuItem("documents", "/audit/documents", "oi-document", LanguageService.AUDIT),
                        new MenuItem("analytics", "/audit/analytics", "papers icon-class", LanguageService.ANALYTICS),
                        new MenuItem("reports", "/audit/reports", "oi-dashboard", LanguageService.REPORTS)
                    }
                },
                new MenuItem("tributos", "/tributos", "icon-class card-pay", LanguageService.TRIBUTOS_LOCALES, () => true)
                {
                    SubmenuItems = new List<MenuItem>
                    {
                        new MenuItem("iae", "/tributos/iae", "oi-document", LanguageService.IAE),
                        new MenuItem("ibi", "/tributos/ibi", "papers icon-class", LanguageService.IBI),
                        new MenuItem("inmuebles", "/tributos/inmuebles", "papers icon-class", LanguageService.INMUEBLES),
                        new MenuItem("acciones", "/tributos/acciones", "papers icon-class", LanguageService.ACCIONES)
                    }
                },
                new MenuItem("comunicacionSII", "/communication-sii", "icon-sii icon-class", LanguageService.COMUNICACION_SII),
                new MenuItem("archivoDigital", "/digital-archive", "carpeta-global icon-class", LanguageService.ARCHIVO_DIGITAL),
                new MenuItem("app60dias", "/app-60dias", "mobile-icon icon-class", LanguageService.APP_60DIAS),
                new MenuItem("admin", "/admin", "icon-class admin-icon", LanguageService.ADMINISTRACION, () => esAdmin),
                new MenuItem("account", "/account", "oi-person", LanguageService.CUENTA)
            };

            // Seeds only top-level items and their direct children. Only those two levels have
            // submenus in this tree, so every parent Id starts present and closed.
            foreach (var item in menuItems)
            {
                if (item.HasSubmenu)
                {
                    showSubMenu[item.Id] = false;
                }

                // Iterates SubmenuItems even for leaf items such as "home", so it relies on that
                // collection being non-null when no submenu is given.
                foreach (var subItem in item.SubmenuItems)
                {
                    if (subItem.HasSubmenu)
                    {
                        showSubMenu[subItem.Id] = false;
                    }
                }
            }
            /********** LECTURA DE USUARIO ********/
            await UserInfoService.LoadUserInfoAsync();
            // Read only after the awaited load, since UserInfo is filled by LoadUserInfoAsync.
            string rol = UserInfoService.UserInfo.rol;
            // The admin item's lambda captures the esAdmin local itself, not its value at
            // construction. Any call made after this assignment returns true only when the role
            // equals "ADMINISTRADOR" exactly (case-sensitive). Before this point it returns false.
            esAdmin = "ADMINISTRADOR" == rol;

        }
    }
}
