/*
 * Reads embedded manifest resources as text, as a JSON-deserialized object or as bytes. When no
 * assembly is given, each method takes its immediate caller's assembly from the stack trace. Text
 * lookup uses the first resource name that ends with the given name, while byte lookup needs the
 * exact full name. A missing resource throws for text, gives null for bytes, and gives null for
 * JSON after the error is written to the console.
 */
using System.Reflection;
using System.Text.Json;

namespace Scada.Extension;

public static class ResourceReader
{
    public static string ReadEmbeddedResourceAsString(string resourceName, Assembly assembly = null)
    {
        if (assembly == null) assembly = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().DeclaringType.Assembly;

        var names = assembly.GetManifestResourceNames();

        resourceName = names.FirstOrDefault(x => x.EndsWith(resourceName));

        using (var stream = resourceName == null ? null : assembly.GetManifestResourceStream(resourceName))
        {
            if (stream == null)
                throw new Exception("Resource not found.");

            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }

    public static T ReadEmbeddedResourceAsJson<T>(string resourceName, Assembly assembly = null) where T : class
    {
        try
        {
            // The assembly is resolved here because, inside ReadEmbeddedResourceAsString, frame 1
            // would be this method, which would select this class's own assembly.
            if (assembly == null) assembly = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().DeclaringType.Assembly;

            var jsonString = ReadEmbeddedResourceAsString(resourceName, assembly);

            return JsonSerializer.Deserialize<T>(jsonString);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            return null;
        }
    }

    public static byte[] ReadEmbeddedResourceAsByteArray(string resourceName, Assembly assembly = null)
    {
        if (assembly == null)
        {
            assembly = new System.Diagnostics.StackTrace().GetFrame(1).GetMethod().DeclaringType.Assembly;
        }

        using (var stream = assembly.GetManifestResourceStream(resourceName))
        {
            if (stream == null)
            {
                return null;
            }

            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream); // Copy the stream to a memory stream
                return memoryStream.ToArray(); // Convert the memory stream to a byte array
            }
        }
    }
}
