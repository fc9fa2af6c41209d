// Stand-in for the DevExtreme.AspNet.Data package (not served here): the wallboard only imports the DevExtreme.AspNet.Data.ResponseModel namespace, so it holds one internal marker.
namespace DevExtreme.AspNet.Data.ResponseModel
{
    /// <summary>Keeps this namespace in the assembly; nothing uses it.</summary>
    internal static class NamespaceMarker
    {
    }
}
