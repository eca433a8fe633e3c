/*
 * Holds one string key paired with one string value.
 */
namespace Scada.Web.Plugins.PlgMain.Models
{
    public class TestDto
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
