// Stand-in for the maker's AMI library, which is not available here: Program.cs only takes typeof(LanvoLix.AmiCommand.Action.Action).Assembly.
namespace LanvoLix.AmiCommand.Action
{
    /// <summary>Placeholder for the AMI action base type; carries no behaviour.</summary>
    public class Action
    {
    }
}
