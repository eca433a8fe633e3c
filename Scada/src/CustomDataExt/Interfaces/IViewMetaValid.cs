/*
 * Declares one check on a ViewMeta that returns a validity flag together with a message.
 */
using Scada.CustomDataExt.Models;

namespace Scada.CustomDataExt.Interfaces
{
    public interface IViewMetaValid
    {
        (bool isValid, string message) Valid(ViewMeta meta);

    }
}
