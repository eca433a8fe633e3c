using System.Collections.Concurrent;

namespace Scada.Extension;

/// <summary>
/// 线程安全的hash set
/// </summary>
/// <typeparam name="T"></typeparam>
public class ConcurrentHashSet<T> : IEnumerable<T>
{
    /// <summary>
    /// Only the keys are used. The byte value is a placeholder, and the dictionary supplies the
    /// thread safety.
    /// </summary>
    private readonly ConcurrentDictionary<T, byte> _dict = new();

    /// <summary>
    /// Add
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool Add(T item) => _dict.TryAdd(item, 0);

    /// <summary>
    /// Remove
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool Remove(T item) => _dict.TryRemove(item, out _);

    /// <summary>
    /// Is empty
    /// </summary>
    public bool IsEmpty => _dict.IsEmpty;

    /// <summary>
    /// GetEnumerator
    /// </summary>
    /// <returns></returns>
    public IEnumerator<T> GetEnumerator() => _dict.Keys.GetEnumerator();
    /// <summary>
    /// The non-generic enumerator reuses the key enumerator, so both enumerators see the same
    /// items.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}
