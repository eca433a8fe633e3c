using System.Collections;
using System.Globalization;
using System.Runtime.Serialization;

namespace Scada;

/// <summary>
/// The helper methods to copy configuration and to convert ranges.
/// <para>Вспомогательные методы для копирования конфигурации и преобразования диапазонов.</para>
/// </summary>
public static partial class ScadaUtils
{
    /// <summary>
    /// Creates a deep copy of the serializable object. Fields marked NonSerialized are not copied.
    /// </summary>
    public static T DeepClone<T>(T obj)
    {
        DataContractSerializer serializer = new(typeof(T));
        using MemoryStream stream = new();
        serializer.WriteObject(stream, obj);
        stream.Position = 0;
        return (T)serializer.ReadObject(stream)!;
    }

    /// <summary>
    /// Sets the parent links of the child nodes recursively. A child list that is a node itself
    /// gets the node as its parent and becomes the parent of its items.
    /// </summary>
    public static void RestoreHierarchy(ITreeNode treeNode)
    {
        if (treeNode.Children is not IList children)
            return;

        ITreeNode parentNode = treeNode;

        if (children is ITreeNode childList && !ReferenceEquals(childList, treeNode))
        {
            childList.Parent = treeNode;
            parentNode = childList;
        }

        foreach (object child in children)
        {
            if (child is ITreeNode childNode)
            {
                childNode.Parent = parentNode;
                RestoreHierarchy(childNode);
            }
        }
    }

    /// <summary>
    /// Parses a range of integers like "1-5, 8, 10-12".
    /// </summary>
    public static List<int> ParseRange(string? s, bool allowEmpty, bool throwOnFail)
    {
        List<int> list = [];

        try
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                if (!allowEmpty)
                    throw new FormatException("The range is empty.");
                return list;
            }

            foreach (string part in s.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                int hyphenIdx = part.IndexOf('-', 1);
                int first = int.Parse(hyphenIdx > 0 ? part[..hyphenIdx] : part, CultureInfo.InvariantCulture);
                int last = hyphenIdx > 0 ? int.Parse(part[(hyphenIdx + 1)..], CultureInfo.InvariantCulture) : first;

                if (first > last)
                    throw new FormatException("Invalid range: " + part);

                for (int i = first; i <= last; i++)
                {
                    list.Add(i);
                }
            }
        }
        catch when (!throwOnFail)
        {
            list.Clear();
        }

        return list;
    }

    /// <summary>
    /// Converts the integers to a range string like "1-5, 8, 10-12" that ParseRange reads back.
    /// </summary>
    public static string ToRangeString(IEnumerable<int> values)
    {
        List<string> parts = [];
        int[] sorted = values.Distinct().Order().ToArray();

        for (int i = 0; i < sorted.Length; i++)
        {
            int first = sorted[i];

            while (i + 1 < sorted.Length && sorted[i + 1] == sorted[i] + 1)
            {
                i++;
            }

            parts.Add(first == sorted[i] ? first.ToString(CultureInfo.InvariantCulture) :
                first.ToString(CultureInfo.InvariantCulture) + "-" + sorted[i].ToString(CultureInfo.InvariantCulture));
        }

        return string.Join(", ", parts);
    }
}
