using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using PrireDor.Models;
using PrireDor.Models.TcxClones;
using Serilog;
using System.Net.Http;
using System.Net.Http.Json;
using LanvoLix.Licensing;

namespace PrireDor.Shared
{
    public partial class Client
    {
    }
}
