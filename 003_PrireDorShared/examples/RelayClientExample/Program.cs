// Example: PrireDor.Shared.Client against a relay. Start the stand-in first (dotnet run --project stubs/Relay),
// then: dotnet run --project 003_PrireDorShared/examples/RelayClientExample
// The relay's address and public key come from appsettings.json beside the program.
var client = new PrireDor.Shared.Client();

Console.WriteLine($"Relay authorisation: {await client.IsAuthorised()}");
Console.WriteLine($"3CX version: {await client.Get3CXVersion()}");

foreach (var ext in await client.GetExtensions(1))
    Console.WriteLine($"{ext.Number}  {ext.FirstName} {ext.LastName}  ({ext.CurrentProfile?.Name})");

foreach (var queue in await client.GetQueuesMinimalInfo(1))
    Console.WriteLine($"queue {queue.Number} {queue.Name}: {queue.QueueAgents?.Count(a => a.QueueStatus == PrireDor.Models.TcxClones.QueueStatusType.LoggedIn)} agents logged in");
