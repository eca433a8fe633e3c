/*
 * Saves an object as indented JSON to a file, replacing any existing file, and reads one back with
 * default serializer options. Reading throws FileNotFoundException for a missing path.
 */
using System.Text.Json;

namespace Scada.Extension;

public class JsonFileHandler
{
    public static void SerializeToFile<T>(T obj, string filePath)
    {
        var options = new JsonSerializerOptions
        {
            WriteIndented = true
        };

        var jsonString = JsonSerializer.Serialize(obj, options);
        File.WriteAllText(filePath, jsonString);
    }

    public static T DeserializeFromFile<T>(string filePath)
    {
        if (!File.Exists(filePath)) throw new FileNotFoundException($"文件 {filePath} 不存在");

        var jsonString = File.ReadAllText(filePath);
        return JsonSerializer.Deserialize<T>(jsonString);
    }
}
