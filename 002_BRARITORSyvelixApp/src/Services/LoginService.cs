using BRARITOR.Syvelix.App.Models;
using Newtonsoft.Json;
using System;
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
            client.BaseAddress = new Uri(App.apiUrl + "Auth" + string.Format("?username={0}&password={1}", Uri.EscapeDataString(UserName ?? ""), Uri.EscapeDataString(Password ?? "")));
            HttpResponseMessage response = await client.GetAsync(client.BaseAddress);

            if (response.IsSuccessStatusCode)
            {
               return await Task.FromResult(JsonConvert.DeserializeObject<Usuario>(await response.Content.ReadAsStringAsync()));
            }
            else
            {
                return null;
            }
        }
    }
}
