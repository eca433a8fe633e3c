/*
 * Declares two plain enums whose values count from zero in declared order.
 */
namespace Scada.CustomDataExt.Enums
{
    public enum DropPostion
    {
        Top,
        Bottom,
        Mid
    }
    public enum DropableMode
    {
        BeforeAndAfter,
        Inner,
        Anywhere,
    }
}
