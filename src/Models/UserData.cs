/*
 * Holds the saved settings as a key–value map that starts empty.
 */
namespace IxriNia.Models
{
    public class UserData
    {
        public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }
}
