/*
 * Declares a folder access check that takes a ReadOnly or ReadAndWrite option.
 */
namespace LanvoLix.Common.Net
{
   public interface ILocalFolder
    {
        bool TestAccess(TestAccessOptions options);
    }

        public enum TestAccessOptions
    {
        ReadOnly,
        ReadAndWrite

    }


}
