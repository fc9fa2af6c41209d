// Stand-in for the PrireDor relay on the 3CX server (not available here): reading the arguments the
// PrireDor.Shared Client puts into the URL path.
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http.Features;
using Newtonsoft.Json.Linq;

namespace PrireDor.RelayStandIn;

public static partial class ParamSegment
{
    /// <summary>
    /// The path after "/{apiVersion}/{command}/", still percent-encoded, taken from the request line itself
    /// (the routed path has already decoded it, and "%2F" inside a value would be lost among the slashes).
    /// </summary>
    public static string RawTail(HttpContext ctx, string apiVersion, string command)
    {
        var raw = ctx.Features.Get<IHttpRequestFeature>()?.RawTarget ?? ctx.Request.Path.ToString();
        int q = raw.IndexOf('?');
        if (q >= 0) raw = raw.Substring(0, q);
        var prefix = "/" + apiVersion + "/" + command;
        if (!raw.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
        {
            // The request line may itself encode characters of the prefix; fall back to the decoded path.
            raw = ctx.Request.Path.ToString();
            if (!raw.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return "";
        }
        var tail = raw.Substring(prefix.Length);
        return tail.StartsWith('/') ? tail.Substring(1) : tail;
    }

    /// <summary>
    /// Parses the Client's "{ 'name': 'value', 'other': 'value' }" segment (BuildJsonParameterList):
    /// single-quoted pseudo-JSON, every value a string. Falls back to a lenient scan when a value holds
    /// a quote that makes it invalid JSON (e.g. a name like O'Brien).
    /// </summary>
    public static Dictionary<string, string> Parse(string encodedSegment)
    {
        var text = Uri.UnescapeDataString(encodedSegment).Trim();
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        if (text.Length == 0) return result;
        try
        {
            foreach (var p in JObject.Parse(text).Properties())
                result[p.Name] = p.Value.Type == JTokenType.Null ? "" : p.Value.ToString();
            return result;
        }
        catch (Newtonsoft.Json.JsonException)
        {
            result.Clear();
        }
        // Lenient: 'key': 'value' pairs, a value running until the quote that is followed by , 'key': or }.
        foreach (Match m in Pair().Matches(text))
            result[m.Groups["k"].Value] = m.Groups["v"].Value;
        return result;
    }

    [GeneratedRegex(@"'(?<k>[A-Za-z0-9_]+)'\s*:\s*'(?<v>.*?)'(?=\s*,\s*'[A-Za-z0-9_]+'\s*:|\s*\}\s*$)", RegexOptions.Singleline)]
    private static partial Regex Pair();

    public static int Int(Dictionary<string, string> p, string name, int fallback) =>
        p.TryGetValue(name, out var s) && int.TryParse(s, out var v) ? v : fallback;

    public static bool Bool(Dictionary<string, string> p, string name, bool fallback) =>
        p.TryGetValue(name, out var s) && bool.TryParse(s, out var v) ? v : fallback;

    public static string? Str(Dictionary<string, string> p, string name) =>
        p.TryGetValue(name, out var s) ? s : null;
}
