/*
 * Declares a store of ViewMeta entries tied to a config file and to view and image directories. It
 * offers load, add, bulk remove, bulk edit and clear operations.
 */
using Scada.CustomDataExt.Models;

using System.Collections.Generic;


namespace Scada.CustomDataExt.Interfaces
{
    public interface IProjectViews
    {
        string ConfigFile { get; }
        IEnumerable<ViewMeta> Load();

        void Add(ViewMeta meta);

        void Remove(params ViewMeta[] meta);
        void Edit(params ViewMeta[] metas);

        void Clear();

        string ViewDir { get; }
        string ImagesDir { get; }
    }
}
