/*
 * Window display states; numbering starts at 1, so Minimize is 2 and Maximize is 3.
 */
namespace Eldatix.CD.SystemTools
{
    public enum WindowStyle
    {
        Normal = 1,
        Minimize,
        Maximize
    }
}
