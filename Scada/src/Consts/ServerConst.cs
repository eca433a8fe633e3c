/*
 * Defines one shared integer constant, 1024 * 1024 * 128 = 134,217,728, as a message size in
 * bytes.
 */
namespace Scada.Consts
{
    public class ServerConst
    {
        public const int MaxMessageSize = 1024 * 1024 * 128;
    }
}
