/*
 * Stores one setting as a string ID paired with a string value.
 */
namespace LanvoLix.Licensing
{
    public class Setting
    {
        public string SettingID { get; set; }
        public string SettingValue { get; set; }
    }
}
