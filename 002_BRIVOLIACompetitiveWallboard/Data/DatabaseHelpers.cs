using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using Serilog;

namespace _BRIVOLIA_Competitive_Wallboard.Data
{
    public static class DatabaseHelpers
    {
        /// <summary>
        /// The global LanvoLix settings file (shared by the products on this machine) is where the relay client reads
        /// its public key; when it is missing it is written from this program's own settings (Jwt:PublicKey).
        /// </summary>
        public static async Task InitGlobalXConfigData()
        {
            try
            {
                string globalPath = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "system32\\drivers\\etc\\LanvoLix")
                    : "/etc/lanvolix";
                string globalFile = Path.Combine(globalPath, "appsettings.json");
                // An existing global file is never overwritten, even when its key differs from the
                // local one.
                if (File.Exists(globalFile))
                    return;

                var localSettings = JObject.Parse(await File.ReadAllTextAsync(Path.Combine(AppContext.BaseDirectory, "appsettings.json")));
                string? publicKey = (string?)localSettings.SelectToken("Jwt.PublicKey");
                // Without a local Jwt:PublicKey nothing is written and the folder is not created.
                if (string.IsNullOrEmpty(publicKey))
                    return;

                Directory.CreateDirectory(globalPath);
                await File.WriteAllTextAsync(globalFile, new JObject { ["PublicKey"] = publicKey }.ToString());
                Log.Information("InitGlobalXConfigData: wrote " + globalFile);
            }
            catch (Exception ex)
            {
                // Failures such as unreadable local settings or no write access to the folder are
                // logged and never thrown to the caller.
                Log.Error("InitGlobalXConfigData: " + ex.Message);
            }
        }
    }
}
