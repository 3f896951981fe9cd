/*
 * Sends a request object to a named endpoint asynchronously.
 */
using System.Threading.Tasks;

namespace Get.Plugin.RalleLin.Interfaces
{
    public interface IApiClient
    {
        Task PostAsync<TRequest>(string endpoint, TRequest data);
    }
}
