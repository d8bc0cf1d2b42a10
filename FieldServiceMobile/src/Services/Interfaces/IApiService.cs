/*
 * GET and POST calls taking base URL, controller path and token parts, plus a connectivity check,
 * all returning a Response wrapper.
 */
using System.Threading.Tasks;
using FieldServiceMobile.Models;

namespace FieldServiceMobile.Services.Interfaces
{
    public interface IApiService
    {
        Task<Response> Get<T>(string Url, string controller, string tokenType, string accessToken);

        Task<Response> GetList<T>(string Url, string controller, string tokenType, string accessToken);

        Task<Response> Post<T>(string Url, string controller, string tokenType, string accessToken, T model);

        Task<Response> CheckConnection();
    }
}
