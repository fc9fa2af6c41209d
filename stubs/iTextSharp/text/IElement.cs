// Stand-in for the iTextSharp package (not served here): the common type of everything a Document takes.
namespace iTextSharp.text
{
    /// <summary>Something that can be added to a <see cref="Document"/>.</summary>
    public interface IElement
    {
    }
}
