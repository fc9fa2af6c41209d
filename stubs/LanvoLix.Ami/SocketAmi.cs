// Stand-in for the maker's AMI library, which is not available here: Program.cs only takes typeof(LanvoLix.SocketAmi).Assembly.
namespace LanvoLix
{
    /// <summary>Placeholder for the AMI socket client; carries no behaviour.</summary>
    public class SocketAmi
    {
    }
}
