/*
 * Client-side gateway to a user, alert and group web API. It sends JSON requests through one
 * shared HttpClient and turns the JSON replies into model objects with Newtonsoft.Json. The
 * signed-in user's UserDTO is cached in a static field, and GetCompaniesAdmited builds on that
 * cache. Request paths are relative, so they resolve against the client's BaseAddress. The methods
 * that return bool give true on a 2xx status and throw HttpRequestException otherwise, so callers
 * see failure as an exception, never as false.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using Audit.Model.DTOs;
using Audit.Model;
using System.Collections.Generic;
using System.Linq;

namespace Audit.UI.Services
{
    public class UserInfoService
    {
        /// <summary>
        /// Static, so every instance and the static esDaldanexInter share whichever client the most
        /// recently constructed instance stored.
        /// </summary>
        private static HttpClient _client;
        /// <summary>
        /// Cache of the current user's data, shared process-wide. LoadUserInfoAsync and
        /// GetUserInfoAsync fill it, and it stays null until one of them succeeds.
        /// </summary>
        public static UserDTO? UserInfo;

        public UserInfoService(HttpClient client)
        {
            // Each construction overwrites the shared client, which then serves all instances.
            _client = client;
        }

        /// <summary>
        /// Always fetches again and overwrites the cache, unlike GetUserInfoAsync. On failure the
        /// cache is left as it was, and the error body goes into the exception message.
        /// </summary>
        public async Task LoadUserInfoAsync()
        {
            var userInfoResponse = await _client.GetAsync("User");

            if (userInfoResponse.IsSuccessStatusCode)
            {
                var jsonString = await userInfoResponse.Content.ReadAsStringAsync();
                UserInfo = JsonConvert.DeserializeObject<UserDTO>(jsonString);
            }
            else
            {
                var error = await userInfoResponse.Content.ReadAsStringAsync();
                throw new HttpRequestException($"Error al obtener la información del usuario: {error}");
            }
        }

        public async Task<UserDTO> GetUserInfoAsync()
        {
            // Once the cache is set, no request is made, so later changes on the server are not
            // seen until LoadUserInfoAsync refreshes it.
            if (UserInfo != null) return UserInfo;
            var userInfoResponse = await _client.GetAsync("user");

            if (userInfoResponse.IsSuccessStatusCode)
            {
                var jsonString = await userInfoResponse.Content.ReadAsStringAsync();
                // Stores the reply in the shared cache before returning it, so later calls are
                // served from memory.
                UserInfo = JsonConvert.DeserializeObject<UserDTO>(jsonString);

                return UserInfo;
            }

            // Unlike LoadUserInfoAsync, this message omits the response body.
            throw new HttpRequestException("Error al obtener la información del usuario");
        }

        public async Task<IEnumerable<UserDTO>> GetAllUsersInfoAsync()
        {
            var userInfoResponse = await _client.GetAsync("user/GetAllUsers");
            if (userInfoResponse.IsSuccessStatusCode)
            {
                var jsonString = await userInfoResponse.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<IEnumerable<UserDTO>>(jsonString);
            }
            throw new HttpRequestException("Error al obtener la información de los usuarios");
        }
        /// <summary>
        /// Sends the whole UserDTO as the PUT body and puts both the status code and the error body
        /// into the exception message.
        /// </summary>
        public async Task<bool> UpdatePermisos(UserDTO user)
        {
            var json = JsonConvert.SerializeObject(user);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var httpResponse = await _client.PutAsync("user/UpdatePermisos", content);
            if (httpResponse.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                var errorContent = await httpResponse.Content.ReadAsStringAsync();
                throw new HttpRequestException($"Error al editar los permisos del usuario: {httpResponse.StatusCode}. Detalle: {errorContent}");
            }
        }

        /// <summary>
        /// Assembles the DTO from the arguments. idGrupo stays null when omitted, and Newtonsoft
        /// writes it as a JSON null.
        /// </summary>
        public async Task<bool> CreateUser(string nombre, string usuario, string email, string password, string rol, DateTime fechaRegistro, int? idGrupo = null)
        {
            var newUser = new UserDTO
            {
                nombre = nombre,
                usuario = usuario,
                email = email,
                password = password,
                idGrupo = idGrupo,
                rol = rol,
                fechaRegistro = fechaRegistro
            };
            var json = JsonConvert.SerializeObject(newUser);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var httpResponse = await _client.PutAsync("user/CreateUser", content);

            if (httpResponse.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                // The response body is not read here, so the exception carries no server detail.
                throw new HttpRequestException("Error al crear el usuario");
            }
        }

        public async Task<bool> DeleteUser(int userId)
        {
            // The body is the bare JSON number, so userId 42 is sent as the text 42.
            var json = JsonConvert.SerializeObject(userId);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            // Built by hand because HttpClient.DeleteAsync has no overload that takes a body. The
            // absolute URI joins the base address text with the relative path.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_client.BaseAddress?.ToString() + "user/DeleteUser"),
                Content = content
            };
            var httpResponse = await _client.SendAsync(request);

            if (httpResponse.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                var errorContent = await httpResponse.Content.ReadAsStringAsync();
                throw new HttpRequestException($"Error al eliminar el usuario: {errorContent}");
            }
        }

        /// <summary>
        /// Depends on GetUserInfoAsync, so a cached user means no request is made.
        /// </summary>
        public async Task<int[]> GetCompaniesAdmited()
        {
            var userInfo = await GetUserInfoAsync();
            if (userInfo != null && !string.IsNullOrWhiteSpace(userInfo.companiesAdmited))
            {
                // Splits the comma list and keeps only entries that parse as int. For example, "3,
                // 7,x" yields [3, 7], because int.TryParse accepts the surrounding spaces in " 7"
                // and drops "x". Empty entries from ",," are dropped as well.
                return userInfo.companiesAdmited.Split(',')
                    .Select(s => int.TryParse(s, out int val) ? val : (int?)null)
                    .Where(n => n.HasValue)
                    .Select(n => n.Value) 
                    .ToArray();
            }
            // A null user or a blank list gives an empty array rather than null.
            return Array.Empty<int>();
        }

        public async Task<IEnumerable<app_liquidaciones_alertas_detalle>> GetAlertasDetalleAsync(int idAlerta)
        {
            // The alert id goes in the query string, not in a body.
            var alertasResponse = await _client.GetAsync($"alerts/GetDetail?alertID={idAlerta}");

            if (alertasResponse.IsSuccessStatusCode)
            {
                var jsonString = await alertasResponse.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<IEnumerable<app_liquidaciones_alertas_detalle>>(jsonString);
            }

            throw new HttpRequestException("Error al obtener los detalles de la alerta");
        }
        public async Task<IEnumerable<AlertaDTO>> GetAlertasInfoAsync()
        {
            var alertasResponse = await _client.GetAsync("alerts");

            if (alertasResponse.IsSuccessStatusCode)
            {
                var jsonString = await alertasResponse.Content.ReadAsStringAsync();

                var alertas = JsonConvert.DeserializeObject<IEnumerable<AlertaDTO>>(jsonString);

                // Changes the deserialized objects in place before returning them.
                foreach (var alerta in alertas)
                {
                    // tipo and modo are each swapped for the value
                    // LanguageService.GetLocalizedString returns, so callers receive display text
                    // rather than the raw server values. Null fields are skipped.
                    if(alerta.tipo != null) alerta.tipo = LanguageService.GetLocalizedString(alerta.tipo);
                    if(alerta.modo != null) alerta.modo = LanguageService.GetLocalizedString(alerta.modo);
                }

                return alertas;
            }
            

            throw new HttpRequestException("Error al obtener la información de las alertas");
        }

        /// <summary>
        /// POST to "alerts" creates an alert, while EditAlertaAsync sends the same kind of body to
        /// the same path with PUT.
        /// </summary>
        public async Task<bool> AddAlertaAsync(app_liquidaciones_alerta alerta)
        {           
            var json = JsonConvert.SerializeObject(alerta);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = await _client.PostAsync("alerts", content);

            if (response.IsSuccessStatusCode)
            {
                return true;
            }

            throw new HttpRequestException("Error al agregar la alerta");
        }

        public async Task<bool> EditAlertaAsync(app_liquidaciones_alerta alerta)
        {
            var json = JsonConvert.SerializeObject(alerta);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = await _client.PutAsync("alerts", content);

            if (response.IsSuccessStatusCode)
            {
                return true;
            }

            throw new HttpRequestException("Error al editar la alerta");
        }

        public async Task<bool> DeleteAlertaAsync(int idAlerta)
        {
            // DeleteAsync can be used here because the id goes in the query string.
            var response = await _client.DeleteAsync($"alerts?alertID={idAlerta}");

            if (response.IsSuccessStatusCode)
            {
                return true;
            }

            throw new HttpRequestException($"Error al eliminar la alerta con ID {idAlerta}");
        }

        public async Task<bool> AddAlertaDetalleAsync(app_liquidaciones_alertas_detalle alertaDetalle)
        {
            var json = JsonConvert.SerializeObject(alertaDetalle);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            // Alert details have their own sub-paths under "alerts": InsertDetail, UpdateDetail
            // and DeleteDetail.
            var response = await _client.PostAsync("alerts/InsertDetail", content);

            if (response.IsSuccessStatusCode)
            {
                return true;
            }

            throw new HttpRequestException("Error al agregar el detalle de la alerta");
        }

        public async Task<bool> EditCuentaAsync(app_liquidaciones_alertas_detalle cuentaDetalle)
        {
            var json = JsonConvert.SerializeObject(cuentaDetalle);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var response = await _client.PutAsync("alerts/UpdateDetail", content);

            if (response.IsSuccessStatusCode)
            {
                return true;
            }

            throw new HttpRequestException("Error al editar el detalle de la cuenta");
        }

        public async Task<bool> DeleteCuentaAsync(int idDetalle)
        {
            var response = await _client.DeleteAsync($"alerts/DeleteDetail?detailID={idDetalle}");

            if (response.IsSuccessStatusCode)
            {
                return true;
            }

            throw new HttpRequestException($"Error al eliminar el detalle de la cuenta con ID {idDetalle}");
        }

        public async Task SendResetPasswordEmail(string UserEmail)
        {
            var email = new { email = UserEmail };
            var json = JsonConvert.SerializeObject(email);

            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var httpResponse = await _client.PostAsync("user/SendResetPasswordEmail", content);

            // This method returns nothing, so success is simply the absence of an exception.
            if (!httpResponse.IsSuccessStatusCode)
            {
                // Passes the response status code into the exception, so callers can branch on it
                // through the exception's StatusCode.
                throw new HttpRequestException($"Error al enviar el correo de restablecimiento de contraseña", null, httpResponse.StatusCode);
            }
        }

        public async Task<bool> UpdateUser(UserDTO user)
        {
            var json = JsonConvert.SerializeObject(user);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            // Same error handling as UpdatePermisos, but the DTO goes to the UpdateUser path.
            var httpResponse = await _client.PutAsync("user/UpdateUser", content);
            if (httpResponse.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                var errorContent = await httpResponse.Content.ReadAsStringAsync();
                throw new HttpRequestException($"Error al editar el usuario: {httpResponse.StatusCode}. Detalle: {errorContent}");
            }
        }

        /// <summary>
        /// Static, so it relies on the static _client and needs at least one instance to have been
        /// constructed first. The POST has no body.
        /// </summary>
        public static async Task<bool> esDaldanexInter()
        {
            var userInfoResponse = await _client.PostAsync("Companies/esDaldanexInter", null);

            if (userInfoResponse.IsSuccessStatusCode)
            {
                var jsonString = await userInfoResponse.Content.ReadAsStringAsync();
                
                // The reply body is read as a bare JSON boolean, true or false.
                return JsonConvert.DeserializeObject<bool>(jsonString);
            }

            throw new HttpRequestException("Error al obtener la información del usuario");            
        }

        /// <summary>
        /// Reads the group list as SociedadDTO items.
        /// </summary>
        public async Task<IEnumerable<SociedadDTO>> GetAllGroups()
        {
            var groupsResponse = await _client.GetAsync("user/GetAllGroups");

            if (groupsResponse.IsSuccessStatusCode)
            {
                var jsonString = await groupsResponse.Content.ReadAsStringAsync();

                return JsonConvert.DeserializeObject<IEnumerable<SociedadDTO>>(jsonString);
            }
            throw new HttpRequestException("Error al obtener la información de los grupos");
        }

        public async Task<bool> SwitchGroup(int idGrupo)
        {
            // Like DeleteUser, it sends the bare JSON integer as the body, so group 5 is sent as
            // the text 5.
            var json = JsonConvert.SerializeObject(idGrupo);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            var httpResponse = await _client.PutAsync("user/SwitchGroup", content);

            if (httpResponse.IsSuccessStatusCode)
            {
                return true;
            }
            // The cached UserInfo is not cleared here, so the cached data may still reflect the
            // previous group until LoadUserInfoAsync is called.
            throw new HttpRequestException("Error al cambiar de grupo");
        }
        
    }
}
