/*
 * Holds one view's metadata, including an optional parent id and a file name derived from Id that
 * JSON serialization skips.
 */
using System.Text.Json.Serialization;

namespace Scada.CustomDataExt.Models;

public class ViewMeta
{
    public Guid Id { get; set; }
    public string Name { get; set; }

    public int Order { get; set; }

    public bool IsVisible { get; set; }

    /// <summary>
    /// Null means no parent is set for this view.
    /// </summary>
    public Guid? ParentId { get; set; }

    /// <summary>
    /// Derived from Id, e.g. "3f2504e0-4f89-11d3-9a0c-0305e82c3301.xview"; not serialized.
    /// </summary>
    [JsonIgnore] public string FileName => $"{Id:D}.{BridavelFileExtensions.ViewFile}";

    // 视图元数据，可选，用于描述视图的元信息， 用于xview文件
    public ViewMetaType Type { get; set; } = ViewMetaType.View;
}
