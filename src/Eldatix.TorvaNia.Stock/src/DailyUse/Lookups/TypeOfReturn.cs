/*
 * Names the kinds of return as string constants, each equal to its own name, e.g. Used is "Used".
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Lookups
{
	public static class TypeOfReturn
	{
        /// <summary>
        /// The lookup's id (and its resource key prefix).
        /// </summary>
        public const string Id = nameof(TypeOfReturn);

        public const string NotUsed = nameof(NotUsed);

        public const string Used = nameof(Used);

        public const string ForService = nameof(ForService);

        public const string Scrap = nameof(Scrap);

        public const string Move = nameof(Move);

        public const string Recycle = nameof(Recycle);

        /// <summary>
        /// Lists five of the six values: Move is not in it, so code that walks All never sees Move.
        /// </summary>
        public static readonly string[] All = { NotUsed, Used, ForService, Scrap, Recycle };
    }

}
