/*
 * Serializes any value with System.Text.Json defaults, giving text such as {"Id":4,"Name":"calm"}.
 */
using System.Text.Json;

namespace DramaSnip.Util
{
    /// <summary>
    /// JSON 扩展
    /// </summary>
    public static class JsonExtension
    {
        public static string ToJson<T>(this T value)
        {
            return JsonSerializer.Serialize(value);
        }
    }
}
