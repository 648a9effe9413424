/*
 * Authenticates against apiUrl + "Auth" by posting a form-encoded username and password. A success
 * status is deserialised into a Usuario and any other status gives null; exceptions from the
 * request itself are not caught here and reach the caller.
 */
using BRARITOR.Syvelix.App.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;


namespace BRARITOR.Syvelix.App.Services
{
    public class LoginService
    {
        public LoginService() { }

        public async Task<Usuario> GetItemAsync(string UserName, string Password)
        {
            var client = new HttpClient();
            client.BaseAddress = new Uri(App.apiUrl + "Auth");
            // Null credentials are sent as empty strings rather than leaving a form field out.
            var credentials = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", UserName ?? "" }, { "password", Password ?? "" } });
            HttpResponseMessage response = await client.PostAsync(client.BaseAddress, credentials);

            if (response.IsSuccessStatusCode)
            {
               return JsonConvert.DeserializeObject<Usuario>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                return null;
            }
        }
    }
}
