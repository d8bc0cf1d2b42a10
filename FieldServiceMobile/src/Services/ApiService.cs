/*
 * Wraps every HTTP call the app makes in a Response instead of an exception. The public methods
 * differ only in verb, whether a model is sent and how the answer text is read. All of them go
 * through Send, which builds the request, sends it over one shared HttpClient and runs the given
 * reader on a successful body. CheckConnection is a separate check of the device link and of the
 * FieldService host, and PostLoginSSO reworks a login's failure message.
 */
using FieldServiceMobile.Models;
using FieldServiceMobile.Services.Interfaces;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace FieldServiceMobile.Services
{
    /// <summary>
    /// Calls the SSO and the field-service API: the address is Url + controller, the header
    /// "tokenType accessToken", the bodies JSON. Every call answers a Response; a refused or failed
    /// call has IsSuccess false and the server's text in Message.
    /// </summary>
    public class ApiService : IApiService
    {
        /// <summary>
        /// One client for the whole app. Any call longer than 60 seconds throws inside Send and
        /// comes back as a failed Response.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public async Task<Response> CheckConnection()
        {
            // The device's own link is checked first, so an offline phone never tries to reach the
            // host.
            if (!CrossConnectivity.Current.IsConnected)
            {
                return new Response { IsSuccess = false, Message = "Por favor active su conexión a internet." };
            }
            var uri = new Uri(Constants.UrlFieldService);
            // Uri.Port gives the scheme's default port when the address has none, for example 443
            // for https.
            var isReachable = await CrossConnectivity.Current.IsRemoteReachable(uri.Host, uri.Port);
            if (!isReachable)
            {
                return new Response { IsSuccess = false, Message = "No hay conexión con el servicio FieldService." };
            }
            return new Response { IsSuccess = true, Message = "Ok" };
        }

        /// <summary>
        /// GET with no body. Result holds a T here, and a List&lt;T&gt; in GetList.
        /// </summary>
        public Task<Response> Get<T>(string Url, string controller, string tokenType, string accessToken) =>
            Send(HttpMethod.Get, Url, controller, tokenType, accessToken, null, body => JsonConvert.DeserializeObject<T>(body));

        public Task<Response> GetList<T>(string Url, string controller, string tokenType, string accessToken) =>
            Send(HttpMethod.Get, Url, controller, tokenType, accessToken, null, body => JsonConvert.DeserializeObject<List<T>>(body));

        /// <summary>Sends the model as the query's body and reads a T.</summary>
        public Task<Response> GetData<T, U>(string Url, string controller, string tokenType, string accessToken, U model) =>
            Send(HttpMethod.Post, Url, controller, tokenType, accessToken, model, body => JsonConvert.DeserializeObject<T>(body));

        /// <summary>
        /// Post reads the answer as the same type it sends, and PostList reads a list of that type.
        /// </summary>
        public Task<Response> Post<T>(string Url, string controller, string tokenType, string accessToken, T model) =>
            Send(HttpMethod.Post, Url, controller, tokenType, accessToken, model, body => JsonConvert.DeserializeObject<T>(body));

        public Task<Response> PostList<T>(string Url, string controller, string tokenType, string accessToken, T model) =>
            Send(HttpMethod.Post, Url, controller, tokenType, accessToken, model, body => JsonConvert.DeserializeObject<List<T>>(body));

        /// <summary>Posts a list; Result is the answer's JSON text.</summary>
        public Task<Response> PostListado<T>(string Url, string controller, string tokenType, string accessToken, List<T> model) =>
            Send(HttpMethod.Post, Url, controller, tokenType, accessToken, model, body => body);

        /// <summary>
        /// The non-generic DeserializeObject gives an untyped object. A JSON object or array comes
        /// back as a JToken, and a bare value as its primitive.
        /// </summary>
        public Task<Response> PostListModel<T>(string Url, string controller, string tokenType, string accessToken, List<T> model) =>
            Send(HttpMethod.Post, Url, controller, tokenType, accessToken, model, JsonConvert.DeserializeObject);

        /// <summary>Posts the model; Result is the number the server answers.</summary>
        public Task<Response> PostInt<T>(string Url, string controller, string tokenType, string accessToken, T model) =>
            Send(HttpMethod.Post, Url, controller, tokenType, accessToken, model, body => JsonConvert.DeserializeObject<long>(body));

        /// <summary>Result is the signed-in LoginCompanyUserModel; a refusal's message comes in Message.</summary>
        public async Task<Response> PostLoginSSO(string Url, string controller, string tokenType, string accessToken, LoginCompanyUserModel model)
        {
            var response = await Send(HttpMethod.Post, Url, controller, tokenType, accessToken, model, body => JsonConvert.DeserializeObject<LoginCompanyUserModel>(body));
            if (!response.IsSuccess)
            {
                try
                {
                    // When the refusal body has a message field, that text replaces the raw body.
                    // A null message keeps the raw text. A body that is not JSON, such as an
                    // exception's text, also stays, since the JsonException is ignored.
                    response.Message = JsonConvert.DeserializeObject<ResponseLogin>(response.Message)?.message ?? response.Message;
                }
                catch (JsonException)
                {
                }
            }
            return response;
        }

        /// <summary>Result is the answer's JSON value (a bool answer converts with Convert.ToBoolean).</summary>
        public Task<Response> Put<T>(string Url, string controller, string tokenType, string accessToken, T model) =>
            Send(HttpMethod.Put, Url, controller, tokenType, accessToken, model, JsonConvert.DeserializeObject);

        private async Task<Response> Send(HttpMethod method, string Url, string controller, string tokenType, string accessToken, object model, Func<string, object> read)
        {
            try
            {
                // The address is plain concatenation, so controller must carry its leading slash,
                // as callers pass "/api/v1/...".
                var request = new HttpRequestMessage(method, Url + controller);
                // Authorization is sent only when a token type is given. An empty type makes an
                // anonymous call.
                if (!string.IsNullOrEmpty(tokenType))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue(tokenType, accessToken);
                }
                // A null model sends no body at all, which is how the GET helpers call it.
                if (model != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
                }
                var response = await client.SendAsync(request);
                // The body is read before the status check so a refusal can report the server's
                // own text.
                var result = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    // An empty refusal body falls back to the HTTP reason phrase, such as
                    // "Unauthorized" on a 401.
                    return new Response { IsSuccess = false, Message = string.IsNullOrEmpty(result) ? response.ReasonPhrase : result };
                }
                // read runs inside the try, so an answer that does not parse as the expected type
                // also ends as a failed Response carrying the parser's message.
                return new Response { IsSuccess = true, Message = "Ok", Result = read(result) };
            }
            catch (Exception ex)
            {
                // Timeouts, network errors and reader failures all land here. The caller sees only
                // IsSuccess false and the exception text.
                return new Response { IsSuccess = false, Message = ex.Message };
            }
        }
    }
}
