// Stand-in for the PrireDor relay on the 3CX server (not available here): the shape of the data file
// (phonesystem.json) and how it is read. Our own format, not the PBX's.
using Newtonsoft.Json;

namespace PrireDor.RelayStandIn;

/// <summary>The phone system as the data file describes it.</summary>
public sealed class PhoneSystemData
{
    public string Version { get; set; } = "20.0";
    public string PublicKey { get; set; } = "";
    public string AiVoiceExtension { get; set; } = "";
    public List<string> Profiles { get; set; } = new();
    public Dictionary<string, string> ExtensionRoles { get; set; } = new();
    public List<ParameterData> Parameters { get; set; } = new();
    public List<ExtensionData> Extensions { get; set; } = new();
    public List<GroupData> Groups { get; set; } = new();
    public List<QueueData> Queues { get; set; } = new();

    public static PhoneSystemData Load(string path)
    {
        var text = File.ReadAllText(path);
        // Newtonsoft skips the // comments at the top of the file.
        var data = JsonConvert.DeserializeObject<PhoneSystemData>(text)
                   ?? throw new InvalidDataException($"{path}: empty data file");
        data.Validate(path);
        return data;
    }

    void Validate(string path)
    {
        var numbers = new HashSet<string>();
        foreach (var e in Extensions)
        {
            if (string.IsNullOrWhiteSpace(e.Number) || !numbers.Add(e.Number))
                throw new InvalidDataException($"{path}: extension number missing or repeated: '{e.Number}'");
        }
        foreach (var q in Queues)
        {
            if (string.IsNullOrWhiteSpace(q.Number) || !numbers.Add(q.Number))
                throw new InvalidDataException($"{path}: queue number missing or repeated: '{q.Number}'");
            foreach (var a in q.Agents)
                if (!Extensions.Any(e => e.Number == a.Number))
                    throw new InvalidDataException($"{path}: queue {q.Number} names unknown agent {a.Number}");
        }
        foreach (var g in Groups)
            foreach (var m in g.Members.Concat(g.Managers))
                if (!Extensions.Any(e => e.Number == m))
                    throw new InvalidDataException($"{path}: group {g.Name} names unknown extension {m}");
        if (Profiles.Count == 0)
            Profiles.AddRange(new[] { "Available", "Away", "Out of office", "Custom 1", "Custom 2" });
    }
}

public sealed class ParameterData
{
    public string Name { get; set; } = "";
    public string Value { get; set; } = "";
    public string Description { get; set; } = "";
}

public sealed class ExtensionData
{
    public string Number { get; set; } = "";
    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";
    public string Email { get; set; } = "";
    public string AuthId { get; set; } = "";
    public string VmPin { get; set; } = "";
    public string WebPassword { get; set; } = "";
    public string Role { get; set; } = "users";
    public string Presence { get; set; } = "Available";
    public string PresenceMessage { get; set; } = "";
    public bool IsRegistered { get; set; } = true;
}

public sealed class GroupData
{
    public int Id { get; set; }
    public string Number { get; set; } = "";
    public string Name { get; set; } = "";
    public List<string> Members { get; set; } = new();
    public List<string> Managers { get; set; } = new();
}

public sealed class QueueData
{
    public string Number { get; set; } = "";
    public string Name { get; set; } = "";
    public int? Group { get; set; }
    public string PollingStrategy { get; set; } = "RingAll";
    public ushort RingTimeout { get; set; } = 20;
    public ushort MasterTimeout { get; set; } = 300;
    public List<QueueAgentData> Agents { get; set; } = new();
}

public sealed class QueueAgentData
{
    public string Number { get; set; } = "";
    public bool LoggedIn { get; set; }
    public string SkillGroup { get; set; } = "";
}
