/*
 * Generic JSON client over HttpClient that builds every URL by appending a route to App.apiUrl and
 * maps JSON bodies to and from T with Newtonsoft.Json. The read methods differ in how they treat
 * 404 and failures: GetItemsAsync throws on any non-success status, the parameterised reads turn
 * 404 into an empty list or default(T), and the write methods swallow every exception and report
 * failure as false or default(T). Each instance owns its own HttpClient, so callers that build a
 * new DataService per use also get a new client each time.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BRARITOR.Syvelix.App.Models;
using Newtonsoft.Json;

namespace BRARITOR.Syvelix.App.Services
{
    public class DataService<T>
    {
        /// <summary>
        /// One client per DataService instance, so instances share no headers, cookies or
        /// connection pool.
        /// </summary>
        private HttpClient client = new HttpClient();

        public async Task<IEnumerable<T>> GetItemsAsync(string route)
        {
            HttpResponseMessage response = await client.GetAsync(new Uri(App.apiUrl + route));
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<List<T>>(await response.Content.ReadAsStringAsync());
        }

        public async Task<IEnumerable<T>> GetItemsByParametersAsync(string route,string parameter)
        {
            // The parameter becomes an extra path segment, not a query string: route
            // "Equipo/Stand" with "juezId=5" requests apiUrl + "Equipo/Stand/juezId=5".
            HttpResponseMessage response = await client.GetAsync(new Uri(App.apiUrl + route + "/"+ parameter));
            // A 404 is treated as "no items" and returns an empty list; any other non-success
            // status throws.
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return new List<T>();
            }
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<List<T>>(await response.Content.ReadAsStringAsync());
        }

        public async Task<T> GetItemByParametersAsync(string route, string parameter)
        {
            HttpResponseMessage response = await client.GetAsync(new Uri(App.apiUrl + route + "/" + parameter));
            // A 404 yields default(T), which is null for the model classes callers use and is how
            // they detect a missing record.
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return default(T);
            }
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Sends item as a JSON PATCH to the route; true only if the request completes with a
        /// success status, and false on any exception, including a non-success status raised by
        /// EnsureSuccessStatusCode.
        /// </summary>
        public async Task<bool> UpdateItemAsync(string route,T item)
        {
            try
            {
                HttpMethod method = new HttpMethod("PATCH");

                HttpRequestMessage request = new HttpRequestMessage(method, App.apiUrl + route)
                {
                    Content = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json")
                };

                HttpResponseMessage response = await client.SendAsync(request);

                response.EnsureSuccessStatusCode();

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends a POST with no body; a 404, a non-success status or any other exception all return
        /// default(T), so callers cannot tell them apart.
        /// </summary>
        public async Task<T> PostAsync(string route)
        {
            try
            {
                HttpMethod method = new HttpMethod("POST");

                HttpRequestMessage request = new HttpRequestMessage(method, App.apiUrl + route)
                {
                    Content = null
                };

                HttpResponseMessage response = await client.SendAsync(request);
                if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                    return default(T);

                // The body is read before the status check, but EnsureSuccessStatusCode still
                // throws on failure and the catch discards it.
                string responseString = await response.Content.ReadAsStringAsync();
                response.EnsureSuccessStatusCode();

                return JsonConvert.DeserializeObject<T>(responseString);
            }
            catch (Exception e)
            {
                return default(T);
            }
        }
    }
}
