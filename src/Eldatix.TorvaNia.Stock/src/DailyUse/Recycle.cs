/*
 * A return with no members of its own, distinguished from Return only by its type.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse
{
    public class Recycle : Return
    {
    }
}
