using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using PrireDor.Shared;
using Xunit;

namespace BRIVOLIACompetitiveWallboard.Tests
{
    public class RelayClientTests
    {
        private static string Base64Url(string text) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static string Obfuscate(string secret) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(new string(secret.Reverse().ToArray()))) + "XXXXXX";

        [Fact]
        public async Task ExtensionLookupAuthenticatesThenReadsTheExtensionWithItsSecretsRevealed()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var seen = new List<string>();
            string authBody = null;
            long exp = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds();
            string token = $"{Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}")}.{Base64Url("{\"exp\":" + exp + "}")}.";

            var server = Task.Run(async () =>
            {
                for (int i = 0; i < 2; i++)
                {
                    var context = await listener.GetContextAsync();
                    seen.Add(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
                    string answer;
                    if (context.Request.Url.AbsolutePath.EndsWith("/Authenticate"))
                    {
                        authBody = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                        answer = JsonConvert.SerializeObject(new { token });
                    }
                    else
                    {
                        answer = JsonConvert.SerializeObject(new { Number = "101", FirstName = "Anna", VMPIN = Obfuscate("4711"), AuthPassword = Obfuscate("s3cret") });
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(answer);
                    context.Response.ContentType = "application/json";
                    await context.Response.OutputStream.WriteAsync(bytes);
                    context.Response.Close();
                }
            });

            var client = new Client("http", "127.0.0.1", port, "api", false, "public-key-1");
            var extension = await client.GetExtensionByNumber("101");
            await server;

            Assert.Equal(new[] { "POST /api/Authenticate", "GET /api/GetExtensionByNumber/101" }, seen);
            Assert.Contains("\"publicKey\":\"public-key-1\"", authBody);
            Assert.Equal("Anna", extension.FirstName);
            Assert.Equal("4711", extension.VMPIN);
            Assert.Equal("s3cret", extension.AuthPassword);
        }
    }
}
