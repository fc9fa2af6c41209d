// Stand-in for the LanvoLix licence key manager and installers site (not available here). It reads the registration
// request the way the key manager's clients write it and always refuses: the answer carries an error and never a licence.
// It also serves the updater's product list from ProductVersions.json beside it.
using LanvoLix.Licensing;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
string key = app.Configuration["SharedKey"] ?? "REPLACE_WITH_KEY";

app.MapGet("/api/registerlicense/{**request}", (string request) =>
{
    app.Logger.LogInformation("registration request {Request}", request);
    var registration = LanvoLixLicenseManager.DecryptLicenseRequest(Uri.UnescapeDataString(request), key);
    string err = registration == null
        ? "The registration request could not be read."
        : $"Licence key '{registration.Key}' for {registration.VTProduct} is not registered with the key manager.";
    return Results.Json(LanvoLixLicenseManager.EncryptLicenseResponse(new LicenseRegisterResponse { Key = registration?.Key, Err = err }, key));
});

app.MapGet("/Downloads/Updater/ProductVersions.json", () => Results.File(Path.Combine(AppContext.BaseDirectory, "ProductVersions.json"), "application/json"));

app.Run();
