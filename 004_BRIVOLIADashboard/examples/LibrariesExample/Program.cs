// Example: calls each part of LanvoLix.Common and LanvoLix.Licensing once.
// Usage: dotnet run --project 004_BRIVOLIADashboard/examples/LibrariesExample [routeProbeAddress]
using LanvoLix.Common;
using LanvoLix.Common.Extensions;
using LanvoLix.Common.Net;
using LanvoLix.Licensing;

Console.WriteLine($"Wallboard {PRODUCTS.V20.CompetitiveWallboard}: web port {Ports.CompetitiveWallboardBaseWebPort}, hub port {HubPorts.CompetitiveWallboardHubPort}");

// A leap-day time with single-digit hour, minute and second goes to the neutral string and is
// parsed back, and the parsed value is printed in the round-trip "O" format beside the string for
// comparison.
string neutral = new DateTime(2024, 2, 29, 7, 5, 9).ToCultureNeutralDateTimeString();
Console.WriteLine($"Culture-neutral date: {neutral} -> {DateTimeExtensions.FromCultureNeutralDateTimeString(neutral):O}");
// FileInfo does not need the file to exist, so only the sample name is parsed here.
Console.WriteLine($"Recording created: {new FileInfo("[Anna Berg]_101-0123456789_20230512093015(12).wav").Parse3CXCreationTimeFromFileName():O}");

RemoteShare.Connect2UNC(@"\\127.0.0.1\share", "WORKGROUP", "user", "password", out string shareMessage);
Console.WriteLine($"Remote share: {shareMessage}");

try
{
    // Any exception from the ARP lookup is caught and printed, so the licence request below still
    // runs.
    Console.WriteLine($"ARP: {new ARPUtils().GetIP("00-00-00-00-00-00")}");
}
catch (Exception ex)
{
    Console.WriteLine($"ARP: {ex.GetType().Name}: {ex.Message}");
}

// The first command-line argument, when given, replaces the loopback default.
LanvoLixLicenseManager.RouteProbeAddress = args.Length > 0 ? args[0] : "127.0.0.1";
var request = LanvoLixLicenseManager.GetProductLicenseRequest(PRODUCTS.V20.CompetitiveWallboard);
Console.WriteLine($"Licence request: product {request.VTProduct}, PC {request.PC}, IP {request.IP}, platform {LanvoLixLicenseManager.GetOSPlatform()}");
