/*
 * Places a user can be set at; NONE is treated as BOTTOM.
 */
namespace Enums
{
    public enum RespawnPosition
    {
        NONE = 0,
        BOTTOM = 1,
        CENTER = 2,
        TOP = 3,
    }
}
