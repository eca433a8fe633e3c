/*
 * Defines string constants naming the kinds of change made to a mimic's dependencies, document,
 * components and images.
 */
namespace Scada.Web.Plugins.PlgMimicEditor.Models
{
    /// <summary>
    /// Specifies the component change types.
    /// <para>Задаёт типы изменения компонентов.</para>
    /// </summary>
    public static class ChangeType
    {
        /// <summary>
        /// Each value is spelled exactly like its constant's name.
        /// </summary>
        public const string AddDependency = "AddDependency";
        public const string RemoveDependency = "RemoveDependency";
        public const string UpdateDocument = "UpdateDocument";
        /// <summary>
        /// Components can be added, updated, reparented, arranged or removed, while images can only
        /// be added or removed.
        /// </summary>
        public const string AddComponent = "AddComponent";
        public const string UpdateComponent = "UpdateComponent";
        public const string UpdateParent = "UpdateParent";
        public const string ArrangeComponent = "ArrangeComponent";
        public const string RemoveComponent = "RemoveComponent";
        public const string AddImage = "AddImage";
        public const string RemoveImage = "RemoveImage";
    }
}
