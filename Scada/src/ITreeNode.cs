using System.Collections;

namespace Scada;

/// <summary>
/// Defines a node of a tree of configuration objects.
/// <para>Определяет узел дерева объектов конфигурации.</para>
/// </summary>
public interface ITreeNode
{
    /// <summary>
    /// Gets or sets the object that is parent to this object.
    /// </summary>
    ITreeNode? Parent { get; set; }

    /// <summary>
    /// Gets the child objects of the node.
    /// </summary>
    IList? Children { get; }
}
