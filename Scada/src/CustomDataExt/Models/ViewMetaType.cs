/*
 * Declares three ViewMeta kinds, numbered 0 to 2 in declared order.
 */
namespace Scada.CustomDataExt.Models
{
    public enum ViewMetaType
    {
        ViewRoot,
        ViewFolder,
        View
    }
}
