/*
 * Adds a PatchAsync extension to HttpClient that builds a request with the PATCH verb, the given
 * path and content, and sends it. Every error is written to the console and rethrown; a
 * TaskCanceledException, such as a timeout, is written twice, once by each catch, before it
 * reaches the caller.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace PrireDor.Shared
{
    public static class PrireDorClientHelpers
    {
        public static async Task<HttpResponseMessage> PatchAsync(
            this HttpClient client, string path, HttpContent iContent)
        {
            HttpResponseMessage response = new HttpResponseMessage();
            try
            {
                HttpMethod method = new HttpMethod("PATCH");
                HttpRequestMessage request = new HttpRequestMessage(method, path) { Content = iContent };
                try
                {
                    response = await client.SendAsync(request);
                }
                catch (TaskCanceledException e)
                {
                    System.Console.WriteLine("ERROR: " + e.ToString());
                    throw;
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
                throw;
            }
            return response;
        }
    }
}
