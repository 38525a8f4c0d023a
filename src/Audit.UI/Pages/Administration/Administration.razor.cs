/*
 * Builds an admin-only page, in code rather than markup, that lists every user returned by
 * UserInfoService in a DevExpress grid. Each row has edit, password-reset and delete buttons, plus
 * an expandable panel of permission checkboxes. OnInitializedAsync decides access from the current
 * user's role, then LoadConfigUsers fills Items, which the grid shows and which all in-page edits
 * change directly. Checkbox ticks and edit-dialog typing change the row objects in memory;
 * SaveChanges and UpdateUser later compare Items against a freshly fetched list and send only the
 * users that differ. Create, confirm, alert and result dialogs all go through the Radzen
 * DialogService, and each successful write ends by reloading the list.
 */
using Audit.Model.DTOs;
using Audit.UI.Services;
using Audit.UI.Shared.Components;
using Audit.UI.Shared.Utilities;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;

namespace Audit.UI.Pages
{
    /// <summary>
    /// Page served at /admin. The class builds its own render tree in BuildRenderTree, so every
    /// element and sequence number there is written by hand and must stay stable between renders
    /// for Blazor's diffing to match frames.
    /// </summary>
    [Route("/admin")]
    public class Administration : ComponentBase
    {
        [Inject] private LayoutService LayoutService { get; set; }
        [Inject] private LanguageService LanguageService { get; set; }
        /// <summary>
        /// The cascading authentication task is only awaited before the role check, so the check
        /// runs after authentication has resolved; the role itself is read from UserInfoService,
        /// not from claims.
        /// </summary>
        [CascadingParameter] Task<AuthenticationState> authenticationState { get; set; }
        [Inject] private UserInfoService UserInfoService { get; set; }
        [Inject] private LocalStorageService LocalStorageService { get; set; }
        [Inject] private ClientService ClientService { get; set; }
        [Inject] private DocumentService DocumentService { get; set; }
        /// <summary>
        /// Shared query filter; QueryIsDisabled and DownloadIsDisabled read its AllowQuery flag,
        /// and OnInitializedAsync starts its initialization for administrators.
        /// </summary>
        [Inject] Shared.Utilities.Filter filter { get; set; }
        [Inject] Radzen.DialogService DialogService { get; set; }
        [Inject] IJSRuntime js { get; set; }
        [Inject] ILoginService login { get; set; }
        [Inject] NavigationManager UriHelper { get; set; }

        [Inject] HttpClient client { get; set; }
        /// <summary>
        /// Replaced by a new empty UserDTO each time the create dialog opens, so values typed into
        /// an earlier, abandoned dialog never carry over.
        /// </summary>
        private UserDTO userModel; // Para crear usuario
        /// <summary>
        /// Holds the very UserDTO instance found in Items, not a copy, so typing in the edit dialog
        /// changes the grid row immediately; UpdateUser later detects the change by comparing
        /// against the server list.
        /// </summary>
        private UserDTO currentUserUpdate; // Model actual para actualizar usuario

        /// <summary>
        /// Grid data source. Permission checkboxes and the edit dialog change its objects in place;
        /// SaveChanges and UpdateUser walk it to find users whose values differ from the server.
        /// </summary>
        private IEnumerable<UserDTO> Items { get; set; } = new List<UserDTO>();

        /// <summary>
        /// Last list fetched by LoadConfigUsers. Items is built from it with ToList, which copies
        /// references only, so both lists hold the same UserDTO objects and an edit made through
        /// one is visible through the other.
        /// </summary>
        private IEnumerable<UserDTO> OriginItems { get; set; } = new List<UserDTO>();

        /// <summary>
        /// Set by the component reference capture at the end of the grid block; null before the
        /// first render, and it stays null while Access is false because the grid is then never
        /// rendered.
        /// </summary>
        private IGrid? Grid { get; set; }

        /// <summary>
        /// Rows toggled by OnRowSelect; LoadConfigUsers does not touch it, so it keeps whatever
        /// objects were selected before a reload.
        /// </summary>
        private IList<UserDTO> selectedItems = new List<UserDTO>();

        private const string ITEM_GRID_CONFIG_KEY = "configGridAdmin";

        /// <summary>
        /// True only when the current user's role string is exactly "ADMINISTRADOR"
        /// (case-sensitive). It decides whether BuildRenderTree draws the toolbar and grid or a
        /// refusal heading.
        /// </summary>
        private bool Access;
        /// <summary>
        /// Raised when LoadConfigUsers starts and cleared in its finally block, so it resets even
        /// when the fetch throws.
        /// </summary>
        private bool isLoading;
        private bool isLoadingDuplicados;
        private bool isDownloading;
        private bool showOnlyIssues;
        /// <summary>
        /// Three-state flag: LoadConfigUsers sets it to false while fetching and back to null once
        /// done.
        /// </summary>
        private bool? groupsExpanded;

        private GridLayout Layout { get; set; } = new GridLayout();

        /// <summary>
        /// Emits the page title and a style block, then either the toolbar plus user grid (when
        /// Access is true) or a refusal heading. Rendering reads Items and Access directly, so any
        /// method that changes them needs a following render, either through StateHasChanged or
        /// through an event callback, before the page reflects it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(2, "Administración");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");
            // The first rule paints the grid's filter-menu funnel image through a CSS mask built
            // from an inline SVG data URL, with background-color set to currentColor so the icon
            // follows the text color. The second rule lays out each permission line in the detail
            // panel as a horizontal flex row with a bottom separator.
            builder.AddMarkupContent(4, "<style>\r\n" +
                "    .dxbl-grid-filter-menu-funnel-btn > .dxbl-image {\r\n" +
                "        display: inline-block;\r\n" +
                "        width: 1em;\r\n" +
                "        height: 1em;\r\n" +
                "        --svg: url(\"data:image/svg+xml,%3Csvg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 12 12'%3E%3Cpath fill='%23000' d='M1 2.5a.5.5 0 0 1 .5-.5h9a.5.5 0 0 1 0 1h-9a.5.5 0 0 1-.5-.5m2 3a.5.5 0 0 1 .5-.5h5a.5.5 0 0 1 0 1h-5a.5.5 0 0 1-.5-.5M5 8a.5.5 0 0 0 0 1h2a.5.5 0 0 0 0-1z'/%3E%3C/svg%3E\");\r\n" +
                "        background-color: currentColor;\r\n" +
                "        -webkit-mask-image: var(--svg);\r\n" +
                "        mask-image: var(--svg);\r\n" +
                "        -webkit-mask-repeat: no-repeat;\r\n" +
                "        mask-repeat: no-repeat;\r\n" +
                "        -webkit-mask-size: 100% 100%;\r\n" +
                "        mask-size: 100% 100%;\r\n" +
                "    }\r\n" +
                "\r\n" +
                "    .permiso-container {\r\n" +
                "        display: flex;\r\n" +
                "        flex-direction: row;\r\n" +
                "        gap: 1rem;\r\n" +
                "        padding: 1rem;\r\n" +
                "        align-items: center;\r\n" +
                "        border-bottom: 1px solid var(--gris-claro);\r\n" +
                "    }\r\n" +
                "\r\n" +
                "</style>");

            // Access starts false, and Blazor renders once while OnInitializedAsync is still
            // awaiting. That first render therefore shows the refusal heading for everyone until
            // the role check completes.
            if (Access)
            {
                // Barra de herramientas
                builder.OpenComponent<DxBarTools>(5);
                // UpdatePermisos runs SaveChanges and CreateUser opens the create dialog. Both
                // handlers are async void methods wrapped in EventCallbacks, so the callback's
                // automatic re-render happens when each handler reaches its first await, not when
                // the save finishes.
                builder.AddAttribute(6, "UpdatePermisos", EventCallback.Factory.Create(this, SaveChanges));
                builder.AddAttribute(7, "CreateUser", EventCallback.Factory.Create(this, ShowDialogCreateUser));
                builder.CloseComponent();

                // Grid de usuarios
                builder.OpenComponent<DxGrid>(8);
                builder.AddAttribute(9, "Data", Items);
                builder.AddAttribute(10, "ShowGroupPanel", false);
                builder.AddAttribute(11, "AutoExpandAllGroupRows", true);
                builder.AddAttribute(12, "KeyboardNavigationEnabled", true);
                // Fixed page size of 13 rows.
                builder.AddAttribute(13, "PageSize", 13);
                builder.AddAttribute(14, "ColumnResizeMode", GridColumnResizeMode.ColumnsContainer);
                builder.AddAttribute(15, "FilterMenuButtonDisplayMode", GridFilterMenuButtonDisplayMode.Always);
                // Row and cell element customization is delegated to the static
                // HelperService.Grid_CustomizeElement.
                builder.AddAttribute(16, "CustomizeElement", (Action<GridCustomizeElementEventArgs>)HelperService.Grid_CustomizeElement);
                builder.AddAttribute(17, "style", "max-height: 80vh;min-height: 80vh; margin-top: 0.5rem;");
                // Six data columns bound to UserDTO members by name, then three action columns.
                // The action columns also name "id" as their field but replace the cell content
                // with a button through CellDisplayTemplate. FieldName strings must match the
                // UserDTO member names, including their lower-case spelling.
                builder.AddAttribute(18, "Columns", (RenderFragment)(columnsBuilder =>
                {
                    // Columna ID
                    columnsBuilder.OpenComponent<DxGridDataColumn>(19);
                    columnsBuilder.AddAttribute(20, "FieldName", "id");
                    columnsBuilder.AddAttribute(21, "Caption", "ID");
                    columnsBuilder.AddAttribute(22, "TextAlignment", GridTextAlignment.Center);
                    columnsBuilder.AddAttribute(23, "Width", "90");
                    columnsBuilder.CloseComponent();

                    // Columna Nombre
                    columnsBuilder.OpenComponent<DxGridDataColumn>(24);
                    columnsBuilder.AddAttribute(25, "FieldName", "nombre");
                    columnsBuilder.AddAttribute(26, "Caption", LanguageService.NOMBRE);
                    columnsBuilder.AddAttribute(27, "MinWidth", 124);
                    columnsBuilder.CloseComponent();

                    // Columna Usuario
                    columnsBuilder.OpenComponent<DxGridDataColumn>(28);
                    columnsBuilder.AddAttribute(29, "FieldName", "usuario");
                    columnsBuilder.AddAttribute(30, "Caption", LanguageService.USUARIO);
                    columnsBuilder.AddAttribute(31, "MinWidth", 124);
                    columnsBuilder.CloseComponent();

                    // Columna Email
                    columnsBuilder.OpenComponent<DxGridDataColumn>(32);
                    columnsBuilder.AddAttribute(33, "FieldName", "email");
                    columnsBuilder.AddAttribute(34, "Caption", LanguageService.EMAIL);
                    columnsBuilder.AddAttribute(35, "MinWidth", 114);
                    columnsBuilder.CloseComponent();

                    // Columna Grupo
                    columnsBuilder.OpenComponent<DxGridDataColumn>(36);
                    columnsBuilder.AddAttribute(37, "FieldName", "grupo");
                    columnsBuilder.AddAttribute(38, "Caption", LanguageService.GRUPO);
                    columnsBuilder.AddAttribute(39, "MinWidth", 114);
                    columnsBuilder.CloseComponent();

                    // Columna Rol
                    columnsBuilder.OpenComponent<DxGridDataColumn>(40);
                    columnsBuilder.AddAttribute(41, "FieldName", "rol");
                    // Literal caption, unlike the name, user, email and group columns, which take
                    // their captions from LanguageService.
                    columnsBuilder.AddAttribute(42, "Caption", "ROL");
                    columnsBuilder.AddAttribute(43, "MinWidth", 114);
                    columnsBuilder.CloseComponent();

                    // Columna Editar
                    columnsBuilder.OpenComponent<DxGridDataColumn>(44);
                    columnsBuilder.AddAttribute(45, "FieldName", "id");
                    columnsBuilder.AddAttribute(46, "Caption", "Editar");
                    columnsBuilder.AddAttribute(47, "Width", "78");
                    columnsBuilder.AddAttribute(48, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(cellContext => cellBuilder =>
                    {
                        // The pattern match guards the cast and captures this row's user, so each
                        // button's lambda closes over its own row object.
                        if (cellContext.DataItem is UserDTO user)
                        {
                            cellBuilder.OpenElement(49, "button");
                            cellBuilder.AddAttribute(50, "class", "btn btn-azul");
                            // Passes only the id; ShowDialogUpdateUser finds the user again in
                            // Items.
                            cellBuilder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowDialogUpdateUser(user.id)));
                            cellBuilder.AddContent(52, "Editar");
                            cellBuilder.CloseElement(); // button
                        }
                    }));
                    columnsBuilder.CloseComponent();

                    // Columna Cambiar Contraseña
                    columnsBuilder.OpenComponent<DxGridDataColumn>(53);
                    columnsBuilder.AddAttribute(54, "FieldName", "id");
                    columnsBuilder.AddAttribute(55, "Caption", "Cambiar Contraseña");
                    columnsBuilder.AddAttribute(56, "Width", "164");
                    columnsBuilder.AddAttribute(57, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(cellContext => cellBuilder =>
                    {
                        if (cellContext.DataItem is UserDTO user)
                        {
                            cellBuilder.OpenElement(58, "button");
                            cellBuilder.AddAttribute(59, "class", "btn btn-blanco");
                            // The reset request is addressed by user name (usuario), not by id or
                            // email.
                            cellBuilder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SendChangePassword(user.usuario)));
                            cellBuilder.AddContent(61, "Cambiar Contraseña");
                            cellBuilder.CloseElement(); // button
                        }
                    }));
                    columnsBuilder.CloseComponent();

                    // Columna Eliminar
                    columnsBuilder.OpenComponent<DxGridDataColumn>(62);
                    columnsBuilder.AddAttribute(63, "FieldName", "id");
                    columnsBuilder.AddAttribute(64, "Caption", LanguageService.ELIMINAR);
                    columnsBuilder.AddAttribute(65, "Width", "90");
                    columnsBuilder.AddAttribute(66, "CellDisplayTemplate", (RenderFragment<GridDataColumnCellDisplayTemplateContext>)(cellContext => cellBuilder =>
                    {
                        if (cellContext.DataItem is UserDTO user)
                        {
                            cellBuilder.OpenElement(67, "button");
                            cellBuilder.AddAttribute(68, "class", "btn btn-rojo");
                            // Deletion goes through ConfirmDelete, which asks first and reloads
                            // the whole list after deleting.
                            cellBuilder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmDelete(user.id)));
                            cellBuilder.AddContent(70, "Eliminar");
                            cellBuilder.CloseElement(); // button
                        }
                    }));
                    columnsBuilder.CloseComponent();
                }));

                // Detalle de permisos
                builder.AddAttribute(71, "DetailRowTemplate", (RenderFragment<GridDetailRowTemplateContext>)(detailContext => detailBuilder =>
                {
                    var selectedUser = detailContext.DataItem as UserDTO;
                    var permisosList = selectedUser.GetPermisosList();

                    detailBuilder.OpenComponent<Radzen.Blazor.RadzenCard>(72);
                    detailBuilder.AddAttribute(73, "Style", "margin-bottom:20px");
                    detailBuilder.AddAttribute(74, "ChildContent", (RenderFragment)(cardBuilder =>
                    {
                        cardBuilder.AddMarkupContent(75, "<span>Permisos</span>:\r\n");
                        foreach (var (permisoName, valor) in permisosList)
                        {
                            // Turns a permission property name into a label. For example,
                            // "EDITAR_USUARIOS" becomes "EDITAR USUARIOS", then "editar usuarios",
                            // then "Editar Usuarios". Lowercasing first matters because
                            // ToTitleCase leaves words that are entirely upper case unchanged, and
                            // casing follows the current culture.
                            var titulo = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(permisoName.Replace("_", " ").ToLower());

                            // Sequence numbers inside the loop repeat on every pass; Blazor
                            // accepts that in loops and matches the repeated siblings by order.
                            cardBuilder.OpenElement(76, "div");
                            cardBuilder.AddAttribute(77, "class", "permiso-container");

                            cardBuilder.OpenElement(78, "p");
                            cardBuilder.AddContent(79, titulo);
                            cardBuilder.AddContent(80, ":");
                            cardBuilder.CloseElement(); // p
                            cardBuilder.AddMarkupContent(81, "\r\n\r\n                        ");

                            cardBuilder.OpenComponent<CheckBoxCustom>(82);
                            cardBuilder.AddAttribute(83, "Value", valor);
                            // The change value is cast straight to bool and written by name
                            // through UpdatePermiso. The name from GetPermisosList must be the
                            // exact property name on Permisos, or the tick is not stored.
                            cardBuilder.AddAttribute(84, "OnChange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => UpdatePermiso(selectedUser, permisoName, (bool)e.Value)));
                            cardBuilder.CloseComponent();

                            cardBuilder.CloseElement(); // div
                        }
                    }));
                    detailBuilder.CloseComponent();
                }));
                // Stores the rendered grid instance in Grid; ColumnChooserButton_Click relies on
                // it.
                builder.AddComponentReferenceCapture(85, value => Grid = (IGrid)value);
                builder.CloseComponent();
            }
            else
            {
                // Also shown to non-administrators for the moment before OnInitializedAsync sends
                // them to Login.
                builder.AddMarkupContent(86, "<h2>No tienes permisos para visitar esta página</h2>");
            }
        }

        /// <summary>
        /// Opens the DevExpress column chooser. It needs Grid to be captured, which happens only
        /// after the grid has rendered with Access true.
        /// </summary>
        private void ColumnChooserButton_Click()
        {
            Grid.ShowColumnChooser();
        }
        /// <summary>
        /// Receives the number of users from each successful LoadConfigUsers.
        /// </summary>
        private int GridPageSize;

        /// <summary>
        /// True when querying is off or nothing is loaded; for example, AllowQuery true with an
        /// empty Items still gives true.
        /// </summary>
        private bool DownloadIsDisabled => QueryIsDisabled || Items == null || !Items.Any();

        private bool QueryIsDisabled => !filter.AllowQuery;

        /// <summary>
        /// Runs in this order: wait for authentication, fetch the current user's info, set Access
        /// from the role, then either initialize the filter and load the user list, or send the
        /// visitor to Login. The first StateHasChanged draws the grid frame with no rows while the
        /// fetch runs; the second draws the loaded rows.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await authenticationState;
            var currentUser = await UserInfoService.GetUserInfoAsync();
            Access = currentUser.rol == "ADMINISTRADOR";
            if (Access)
            {
                filter.InitializeAsync();
                StateHasChanged();
                await LoadConfigUsers();
                StateHasChanged();

            }
            else
            {
                // Relative URI, resolved against the app's base address.
                UriHelper.NavigateTo("Login");
            }
        }

        /// <summary>
        /// Looks up a property on the row's Permisos object by name through reflection and writes
        /// newValue only if that property exists and is a bool. An unknown name or a non-bool
        /// property is ignored without error, and the name match is case-sensitive. The value stays
        /// in memory on the row object until SaveChanges sends it.
        /// </summary>
        private void UpdatePermiso(UserDTO user, string permisoName, bool newValue)
        {
            var propertyInfo = user.Permisos.GetType().GetProperty(permisoName);
            if (propertyInfo != null && propertyInfo.PropertyType == typeof(bool))
            {
                propertyInfo.SetValue(user.Permisos, newValue);
            }
        }

        /// <summary>
        /// Fetches all users, copies them into Items and records their count; for example, 25 users
        /// fetched gives 25 grid rows and a GridPageSize of 25. An HttpRequestException is treated
        /// as a lost session and sends the browser to Logout, leaving Items as it was. The finally
        /// block clears the loading flags and forces a render whether or not the fetch failed.
        /// </summary>
        private async Task LoadConfigUsers()
        {

            isLoading = true;
            groupsExpanded = false;
            try
            {
                OriginItems = await UserInfoService.GetAllUsersInfoAsync();

                // ToList gives Items its own list, so adding or removing entries in one list
                // leaves the other alone, though the user objects inside are shared.
                Items = OriginItems.ToList();
                GridPageSize = OriginItems.Count();
            }
            catch (HttpRequestException)
            {
                UriHelper.NavigateTo("Logout");
            }
            finally
            {
                isLoading = false;
                groupsExpanded = null;
                StateHasChanged();
            }
        }

        

        /// <summary>
        /// Sends permission changes first, then field changes. The server list is fetched again
        /// because Items and OriginItems share user objects, so grid edits show through both and
        /// comparing them would find no difference. Each user present in both lists whose Permisos
        /// differ goes to UpdatePermisos, and users missing from the fresh list are skipped.
        /// UpdateUser then does its own fetch, comparison and success alert, after which this
        /// method opens a second, fixed-size success dialog.
        /// </summary>
        private async void SaveChanges()
        {
            OriginItems = await UserInfoService.GetAllUsersInfoAsync();
            foreach (var item in Items)
            {
                // Matches by id with a linear search per row, so 200 users cost up to 40,000 id
                // checks.
                var originalUser = OriginItems.FirstOrDefault(oi => oi.id == item.id);
                if (originalUser != null && !PermisosIguales(item.Permisos, originalUser.Permisos))
                {
                    // Called only for users whose permission sets differ; the whole user object is
                    // passed.
                    await UserInfoService.UpdatePermisos(item);
                }
            }
            // Runs after the permission loop so one toolbar action sends both kinds of change;
            // UpdateUser ends by reloading Items from the server.
            await UpdateUser();
            await DialogService.OpenAsync("Éxito", ds =>
            builder =>
            {
                builder.AddContent(0, "Los usuarios han sido actualizados con éxito.");
            }, new Radzen.DialogOptions() { Width = "400px", Height = "150px" });
        }

        private async void ShowDialogCreateUser()
        {
            userModel = new UserDTO();
            // The select offers exactly these three roles. CreateUser checks against the same
            // three strings, and the edit dialog has its own copy, so a new role must be added in
            // all three lists.
            List<string> roles = new List<string> { "ADMINISTRADOR", "EMPLEADO", "GROUPMANAGER" };

            await DialogService.OpenAsync("Crear Usuario", ds =>
            builder =>
            {
                builder.OpenComponent<EditForm>(0);
                builder.AddAttribute(1, "Model", userModel);
                // OnValidSubmit fires only after DataAnnotationsValidator passes the attributes
                // declared on UserDTO.
                builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, async () => await CreateUser()));
                builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => contextBuilder =>
                {
                    // DataAnnotationsValidator attaches attribute validation to the EditContext,
                    // and ValidationSummary lists every resulting message above the fields.
                    contextBuilder.OpenComponent<DataAnnotationsValidator>(1);
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(2, @"
        ");
                    contextBuilder.OpenComponent<ValidationSummary>(3);
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(4, @"

        ");

                    // Campo Nombre
                    contextBuilder.OpenElement(5, "div");
                    contextBuilder.AddAttribute(6, "class", "form-group");

                    contextBuilder.OpenElement(7, "label");
                    contextBuilder.AddAttribute(9, "for", "nombre");
                    contextBuilder.AddContent(10, "Nombre:");
                    contextBuilder.CloseElement(); //label
                    contextBuilder.AddContent(11, @"
            ");

                    contextBuilder.OpenComponent<InputText>(12);
                    contextBuilder.AddAttribute(13, "id", "nombre");
                    contextBuilder.AddAttribute(14, "class", "form-control");
                    // Each render reads the current userModel value, and the ValueChanged lambda
                    // writes edits back, keeping input and model in step.
                    contextBuilder.AddAttribute(15, "Value", userModel.nombre);
                    contextBuilder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => userModel.nombre = value));
                    // ValueExpression tells the EditContext which model field this input edits;
                    // the ValidationMessage below uses the same expression through For.
                    contextBuilder.AddAttribute(17, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => userModel.nombre));
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(20, @"
            ");
                    contextBuilder.OpenComponent<ValidationMessage<string>>(21);
                    contextBuilder.AddAttribute(22, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => userModel.nombre));
                    contextBuilder.CloseComponent();
                    contextBuilder.CloseElement(); // div

                    contextBuilder.AddContent(29, @"
        ");

                    // Campo Usuario
                    contextBuilder.OpenElement(30, "div");
                    contextBuilder.AddAttribute(31, "class", "form-group");

                    contextBuilder.OpenElement(32, "label");
                    contextBuilder.AddAttribute(34, "for", "usuario");
                    contextBuilder.AddContent(35, "Usuario:");
                    contextBuilder.CloseElement(); // label
                    contextBuilder.AddContent(36, @"
            ");

                    contextBuilder.OpenComponent<InputText>(37);
                    contextBuilder.AddAttribute(38, "id", "usuario");
                    contextBuilder.AddAttribute(39, "class", "form-control");
                    contextBuilder.AddAttribute(40, "Value", userModel.usuario);
                    contextBuilder.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => userModel.usuario = value));
                    contextBuilder.AddAttribute(42, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => userModel.usuario));
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(45, @"
            ");
                    contextBuilder.OpenComponent<ValidationMessage<string>>(46);
                    contextBuilder.AddAttribute(47, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => userModel.usuario));
                    contextBuilder.CloseComponent();
                    contextBuilder.CloseElement(); // div

                    contextBuilder.AddContent(54, @"
        ");

                    // Campo Email
                    contextBuilder.OpenElement(55, "div");
                    contextBuilder.AddAttribute(56, "class", "form-group");

                    contextBuilder.OpenElement(57, "label");
                    contextBuilder.AddAttribute(59, "for", "email");
                    contextBuilder.AddContent(60, "Email:");
                    contextBuilder.CloseElement(); // label
                    contextBuilder.AddContent(61, @"
            ");

                    contextBuilder.OpenComponent<InputText>(62);
                    contextBuilder.AddAttribute(63, "id", "email");
                    contextBuilder.AddAttribute(64, "class", "form-control");
                    contextBuilder.AddAttribute(65, "Value", userModel.email);
                    contextBuilder.AddAttribute(66, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => userModel.email = value));
                    contextBuilder.AddAttribute(67, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => userModel.email));
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(70, @"
            ");
                    contextBuilder.OpenComponent<ValidationMessage<string>>(71);
                    contextBuilder.AddAttribute(72, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => userModel.email));
                    contextBuilder.CloseComponent();
                    contextBuilder.CloseElement(); // div
                    contextBuilder.AddContent(79, @"

        ");

                    // Campo Rol
                    contextBuilder.OpenElement(80, "div");
                    contextBuilder.AddAttribute(81, "class", "form-group");

                    contextBuilder.OpenElement(82, "label");
                    contextBuilder.AddAttribute(84, "for", "rol");
                    contextBuilder.AddContent(85, "Rol:");
                    contextBuilder.CloseElement(); // label
                    contextBuilder.AddContent(86, @"
            ");

                    contextBuilder.OpenComponent<InputSelect<string>>(87);
                    contextBuilder.AddAttribute(88, "id", "rol");
                    contextBuilder.AddAttribute(89, "class", "form-control");
                    contextBuilder.AddAttribute(90, "Value", userModel.rol);
                    contextBuilder.AddAttribute(91, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => userModel.rol = value));
                    contextBuilder.AddAttribute(92, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => userModel.rol));
                    contextBuilder.AddAttribute(93, "ChildContent", (RenderFragment)(optionContextBuilder =>
                    {
                        // The placeholder option carries an empty value, so leaving it selected
                        // leaves rol blank, which CreateUser rejects as a missing field.
                        optionContextBuilder.AddMarkupContent(94, "<option value>Seleccione un rol</option>");
                        foreach (var rol in roles)
                        {
                            optionContextBuilder.OpenElement(93, "option");
                            optionContextBuilder.AddAttribute(95, "value", rol);
                            optionContextBuilder.AddContent(96, rol);
                            optionContextBuilder.CloseElement();
                        }
                    }));
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(97, @"
            ");
                    contextBuilder.OpenComponent<ValidationMessage<string>>(98);
                    contextBuilder.AddAttribute(99, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => userModel.rol));
                    contextBuilder.CloseComponent();
                    contextBuilder.CloseElement(); // div
                    contextBuilder.AddContent(106, @"
        ");

                    // Campo ID Grupo
                    contextBuilder.OpenElement(107, "div");
                    contextBuilder.AddAttribute(108, "class", "form-group");

                    contextBuilder.OpenElement(109, "label");
                    contextBuilder.AddAttribute(111, "for", "idGrupo");
                    contextBuilder.AddContent(112, "ID Grupo:");
                    contextBuilder.CloseElement(); // label
                    contextBuilder.AddContent(113, @"
            ");

                    // Nullable so the field may be left empty; CreateUser also turns 0 into null,
                    // so an empty field and 0 both mean no group.
                    contextBuilder.OpenComponent<InputNumber<int?>>(114);
                    contextBuilder.AddAttribute(115, "id", "idGrupo");
                    contextBuilder.AddAttribute(116, "class", "form-control");
                    contextBuilder.AddAttribute(117, "Value", userModel.idGrupo);
                    contextBuilder.AddAttribute(118, "ValueChanged", EventCallback.Factory.Create<int?>(this, (int? value) => userModel.idGrupo = value));
                    contextBuilder.AddAttribute(119, "ValueExpression", (System.Linq.Expressions.Expression<Func<int?>>)(() => userModel.idGrupo));
                    contextBuilder.CloseComponent();
                    contextBuilder.CloseElement(); // div
                    contextBuilder.AddContent(122, @"
        ");

                    // Botón Submit
                    contextBuilder.AddMarkupContent(123, "<button type=\"submit\" class=\"btn btn-primary\">Crear Usuario</button>");
                }));
                builder.CloseComponent();
                builder.AddContent(124, "\r\n");
            }, new Radzen.DialogOptions());

        }


        /// <summary>
        /// Re-checks what the form collected. Nombre, usuario, email and rol must not be null,
        /// empty or whitespace; an idGrupo of 0 becomes null; and rol must be one of the three
        /// known roles. Each failed check shows an alert and returns with the form still open. Only
        /// an explicit confirmation calls the service, which receives String.Empty as its fourth
        /// argument and the local time from DateTime.Now.
        /// </summary>
        private async Task CreateUser()
        {
            if (string.IsNullOrWhiteSpace(userModel.nombre) ||
                string.IsNullOrWhiteSpace(userModel.usuario) ||
                string.IsNullOrWhiteSpace(userModel.email) ||
                string.IsNullOrWhiteSpace(userModel.rol))
            {
                await DialogService.Alert("Por favor, completa todos los campos obligatorios.");
                return;
            }
            if (userModel.idGrupo == 0)
            {
                userModel.idGrupo = null;
            }
            var rolesValidos = new List<string> { "ADMINISTRADOR", "EMPLEADO", "GROUPMANAGER" };
            if (!rolesValidos.Contains(userModel.rol))
            {
                await DialogService.Alert("El rol seleccionado no es válido. Por favor, selecciona un rol válido.");
                return;
            }

            // Confirm returns a nullable bool; only true continues, so "no" (false) or a dismissed
            // dialog (null) does nothing.
            var confirmResult = await DialogService.Confirm("¿Estás seguro de que deseas crear el usuario?");

            if (confirmResult == true)
            {
                var creationSuccess = await UserInfoService.CreateUser(userModel.nombre, userModel.usuario, userModel.email, String.Empty, userModel.rol, DateTime.Now, userModel.idGrupo);

                if (creationSuccess)
                {
                    await DialogService.Alert("Usuario creado con éxito.");
                    // The awaited alert has already closed, so this closes the create form; the
                    // reload then makes the new user appear in the grid.
                    DialogService.Close();
                    await LoadConfigUsers();
                }
                else
                {
                    // On failure the form stays open with its values so the user can try again.
                    await DialogService.Alert("Hubo un error al crear el usuario. Por favor, intenta de nuevo.");
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes by id and reloads all users. A dismissed dialog
        /// gives null and "no" gives false; both leave everything untouched. The initial false is
        /// always overwritten by the Confirm result.
        /// </summary>
        private async Task ConfirmDelete(int userId)
        {
            var confirmResult = new bool?(false);

            confirmResult = await DialogService.Confirm("¿Estás seguro de que deseas eliminar el usuario?");
            if (confirmResult is null)
            {
                return;
            }
            if ((bool)confirmResult)
            {
                await UserInfoService.DeleteUser(userId);
                await LoadConfigUsers();
            }
        }

        /// <summary>
        /// Compares two permission sets over every public instance bool property, found by
        /// reflection, so a newly added bool permission is covered without changes here; properties
        /// of other types are ignored. Two nulls count as equal, and exactly one null counts as
        /// different. If the sets agree everywhere except one property that is true in one and
        /// false in the other, the loop returns false at that property.
        /// </summary>
        private bool PermisosIguales(UserDTO.PERMISOS permisos1, UserDTO.PERMISOS permisos2)
        {
            if (permisos1 is null || permisos2 is null)
            {
                return permisos1 == permisos2;
            }

            var propiedades = typeof(UserDTO.PERMISOS).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var propiedad in propiedades)
            {
                if (propiedad.PropertyType == typeof(bool))
                {
                    var valor1 = (bool)propiedad.GetValue(permisos1);
                    var valor2 = (bool)propiedad.GetValue(permisos2);

                    if (valor1 != valor2)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Toggles a row in selectedItems: adds it when absent, removes it when present, and first
        /// recreates the list if it was set to null. Membership uses the list's Contains, so it
        /// follows UserDTO's equality.
        /// </summary>
        private void OnRowSelect(UserDTO row)
        {
            if (selectedItems is null) selectedItems = new List<UserDTO>();
            if (selectedItems.Contains(row)) selectedItems.Remove(row);
            else selectedItems.Add(row);
        }

        private async void SaveLayout()
        {
        }

        private async void RestoreLayout()
        {
        }

        /// <summary>
        /// Sends a password-reset link for the given user name after confirmation; null or false
        /// from Confirm stops here. On success an info dialog opens that can be closed by clicking
        /// the overlay. An HttpRequestException with a status below 500, such as 400 or 404, opens
        /// an "Email inválido" dialog instead. A status of 500 or above, or no status at all (the
        /// lifted comparison with null is false), fails the filter, and the exception leaves the
        /// method.
        /// </summary>
        private async Task SendChangePassword(string userName)
        {
            var confirmResult = new bool?(false);

            confirmResult = await DialogService.Confirm("¿Estás seguro de que deseas enviar el enlace de restablecimiento de contraseña?");
            if (confirmResult is null)
            {
                return;
            }
            if ((bool)confirmResult)
            {
                try
                {
                    await UserInfoService.SendResetPasswordEmail(userName);
                    await DialogService.OpenAsync("Enlace Enviado", ds =>
                    builder =>
                    {
                        builder.AddMarkupContent(100, @"<div>
                    El enlace de restablecimiento de contraseña ha sido enviado.
                </div>
");
                    }, new Radzen.DialogOptions() { CloseDialogOnOverlayClick = true });
                }
                catch (HttpRequestException ex) when (ex.StatusCode < System.Net.HttpStatusCode.InternalServerError)
                {
                    await DialogService.OpenAsync("Email inválido", ds =>
                    builder =>
                    {
                        builder.AddMarkupContent(100, @"<div>
        Email inválido
                </div>
");
                    }, new Radzen.DialogOptions() { CloseDialogOnOverlayClick = true });
                }
            }
        }


        /// <summary>
        /// Takes the row's own UserDTO from Items and opens an EditForm bound straight to it, so
        /// every keystroke changes the grid row before anything is saved. Field layout, role list
        /// and binding triple mirror the create dialog. A valid submit runs UpdateUser, which
        /// compares every row against the server, so any other row changed in place is sent too.
        /// </summary>
        private async void ShowDialogUpdateUser(int userId)
        {
            // FirstOrDefault returns the element held in Items itself, not a copy.
            currentUserUpdate = Items.FirstOrDefault(x => x.id == userId);
            List<string> roles = new List<string> { "ADMINISTRADOR", "EMPLEADO", "GROUPMANAGER" };

            await DialogService.OpenAsync("Editar Usuario", ds =>
            builder =>
            {
                builder.OpenComponent<EditForm>(0);
                // The model is the grid's row object, so validation and edits act on the displayed
                // data.
                builder.AddAttribute(1, "Model", currentUserUpdate);
                builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, async () => await UpdateUser()));
                builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => contextBuilder =>
                {
                    contextBuilder.OpenComponent<DataAnnotationsValidator>(1);
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(2, @"
        ");
                    contextBuilder.OpenComponent<ValidationSummary>(3);
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(4, @"

        ");

                    // Campo Nombre
                    contextBuilder.OpenElement(5, "div");
                    contextBuilder.AddAttribute(6, "class", "form-group");

                    contextBuilder.OpenElement(7, "label");
                    contextBuilder.AddAttribute(9, "for", "nombre");
                    contextBuilder.AddContent(10, "Nombre:");
                    contextBuilder.CloseElement(); // label
                    contextBuilder.AddContent(11, @"
            ");

                    contextBuilder.OpenComponent<InputText>(12);
                    contextBuilder.AddAttribute(13, "id", "nombre");
                    contextBuilder.AddAttribute(14, "class", "form-control");
                    contextBuilder.AddAttribute(15, "Value", currentUserUpdate.nombre);
                    contextBuilder.AddAttribute(16, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => currentUserUpdate.nombre = value));
                    contextBuilder.AddAttribute(17, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => currentUserUpdate.nombre));
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(20, @"
            ");
                    contextBuilder.OpenComponent<ValidationMessage<string>>(21);
                    contextBuilder.AddAttribute(22, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => currentUserUpdate.nombre));
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(29, @"
        ");
                    contextBuilder.CloseElement(); // div

                    contextBuilder.AddContent(30, @"

        ");

                    // Campo Usuario
                    contextBuilder.OpenElement(31, "div");
                    contextBuilder.AddAttribute(32, "class", "form-group");

                    contextBuilder.OpenElement(33, "label");
                    contextBuilder.AddAttribute(35, "for", "usuario");
                    contextBuilder.AddContent(36, "Usuario:");
                    contextBuilder.CloseElement(); // label
                    contextBuilder.AddContent(37, @"
            ");

                    contextBuilder.OpenComponent<InputText>(38);
                    contextBuilder.AddAttribute(39, "id", "usuario");
                    contextBuilder.AddAttribute(40, "class", "form-control");
                    contextBuilder.AddAttribute(41, "Value", currentUserUpdate.usuario);
                    contextBuilder.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => currentUserUpdate.usuario = value));
                    contextBuilder.AddAttribute(43, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => currentUserUpdate.usuario));
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(46, @"
            ");
                    contextBuilder.OpenComponent<ValidationMessage<string>>(47);
                    contextBuilder.AddAttribute(48, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => currentUserUpdate.usuario));
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(54, @"
        ");
                    contextBuilder.CloseElement(); // div

                    contextBuilder.AddContent(56, @"

        ");

                    // Campo Email
                    contextBuilder.OpenElement(57, "div");
                    contextBuilder.AddAttribute(58, "class", "form-group");

                    contextBuilder.OpenElement(59, "label");
                    contextBuilder.AddAttribute(61, "for", "email");
                    contextBuilder.AddContent(62, "Email:");
                    contextBuilder.CloseElement(); // label
                    contextBuilder.AddContent(63, @"
            ");

                    contextBuilder.OpenComponent<InputText>(64);
                    contextBuilder.AddAttribute(65, "id", "email");
                    contextBuilder.AddAttribute(66, "class", "form-control");
                    contextBuilder.AddAttribute(67, "Value", currentUserUpdate.email);
                    contextBuilder.AddAttribute(68, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => currentUserUpdate.email = value));
                    contextBuilder.AddAttribute(69, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => currentUserUpdate.email));
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(70, @"
            ");
                    contextBuilder.OpenComponent<ValidationMessage<string>>(71);
                    contextBuilder.AddAttribute(72, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => currentUserUpdate.email));
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(79, @"
        ");
                    contextBuilder.CloseElement(); // div

                    contextBuilder.AddContent(80, @"

        ");

                    // Campo Rol
                    contextBuilder.OpenElement(81, "div");
                    contextBuilder.AddAttribute(82, "class", "form-group");

                    contextBuilder.OpenElement(83, "label");
                    contextBuilder.AddAttribute(85, "for", "rol");
                    contextBuilder.AddContent(86, "Rol:");
                    contextBuilder.CloseElement(); // label
                    contextBuilder.AddContent(87, @"
            ");

                    contextBuilder.OpenComponent<InputSelect<string>>(88);
                    contextBuilder.AddAttribute(89, "id", "rol");
                    contextBuilder.AddAttribute(90, "class", "form-control");
                    contextBuilder.AddAttribute(91, "Value", currentUserUpdate.rol);
                    contextBuilder.AddAttribute(92, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => currentUserUpdate.rol = value));
                    contextBuilder.AddAttribute(93, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => currentUserUpdate.rol));
                    contextBuilder.AddAttribute(94, "ChildContent", (RenderFragment)(optionContextBuilder =>
                    {
                        optionContextBuilder.AddMarkupContent(94, "<option value>Seleccione un rol</option>");
                        foreach (var rol in roles)
                        {
                            optionContextBuilder.OpenElement(95, "option");
                            optionContextBuilder.AddAttribute(97, "value", rol);
                            optionContextBuilder.AddContent(98, rol);
                            optionContextBuilder.CloseElement();
                        }
                    }));
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(99, @"
            ");
                    contextBuilder.OpenComponent<ValidationMessage<string>>(100);
                    contextBuilder.AddAttribute(101, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => currentUserUpdate.rol));
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(108, @"
        ");
                    contextBuilder.CloseElement(); // div

                    contextBuilder.AddContent(109, @"

        ");

                    // Campo ID Grupo
                    contextBuilder.OpenElement(110, "div");
                    contextBuilder.AddAttribute(111, "class", "form-group");

                    contextBuilder.OpenElement(112, "label");
                    contextBuilder.AddAttribute(114, "for", "idGrupo");
                    contextBuilder.AddContent(115, "ID Grupo:");
                    contextBuilder.CloseElement(); // label
                    contextBuilder.AddContent(116, @"
            ");

                    contextBuilder.OpenComponent<InputNumber<int?>>(117);
                    contextBuilder.AddAttribute(118, "id", "idGrupo");
                    contextBuilder.AddAttribute(119, "class", "form-control");
                    contextBuilder.AddAttribute(120, "Value", currentUserUpdate.idGrupo);
                    contextBuilder.AddAttribute(121, "ValueChanged", EventCallback.Factory.Create<int?>(this, (int? value) => currentUserUpdate.idGrupo = value));
                    contextBuilder.AddAttribute(122, "ValueExpression", (System.Linq.Expressions.Expression<Func<int?>>)(() => currentUserUpdate.idGrupo));
                    contextBuilder.CloseComponent();
                    contextBuilder.AddContent(125, @"
        ");
                    contextBuilder.CloseElement(); // div

                    contextBuilder.AddContent(126, @"

        ");

                    // Botón Submit
                    contextBuilder.AddMarkupContent(127, "<button type=\"submit\" class=\"btn btn-primary\">Actualizar Usuario</button>");
                }));
                builder.CloseComponent();
                builder.AddContent(128, "\r\n");
            }, new Radzen.DialogOptions());

        }
        /// <summary>
        /// Fetches the stored users again and calls UpdateUser for each row whose name, user name,
        /// group, email or role differ from its stored match by id. Rows with no stored match are
        /// skipped, and permissions are not compared here. It then shows a success alert, closes
        /// the top dialog and reloads the list; these last three steps run even when no row
        /// differed.
        /// </summary>
        private async Task UpdateUser()
        {
            OriginItems = await UserInfoService.GetAllUsersInfoAsync();
            foreach (var updatedUser in Items)
            {
                // Same id pairing as SaveChanges: one linear search per row.
                var originalUser = OriginItems.FirstOrDefault(x => x.id == updatedUser.id);
                if (originalUser != null && !UserEquals(updatedUser, originalUser))
                {
                    await UserInfoService.UpdateUser(updatedUser);
                }
            }
            await DialogService.Alert("Usuario modificado con éxito.");
            DialogService.Close();
            await LoadConfigUsers();
        }

        /// <summary>
        /// Checks the five editable fields one by one. Id is left out because callers already pair
        /// users by id, and Permisos are left out because PermisosIguales covers them. The string
        /// comparison is ordinal and case-sensitive, so "EMPLEADO" against "empleado" counts as a
        /// change.
        /// </summary>
        private bool UserEquals(UserDTO updatedUser, UserDTO originalUser)
        {
            return updatedUser.nombre == originalUser.nombre &&
            updatedUser.usuario == originalUser.usuario &&
            updatedUser.idGrupo == originalUser.idGrupo &&
            updatedUser.email == originalUser.email &&
            updatedUser.rol == originalUser.rol;
        }
    }
}
