/*
 * Builds four fixed sets of Entity Framework column definitions for the InitialCreate migration,
 * one per method, from a ColumnBuilder the caller passes in. Each method creates every column in a
 * set order and returns them together in one generic object whose type arguments are all
 * ColumnModel. Callers can therefore tell the columns apart only by position. All four sets open
 * with a non-null identity int and close with the same eight columns: a required 50-character
 * string, int, bool, int, 50-character string, DateTimeOffset, 50-character string and
 * DateTimeOffset.
 */
using System;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Builders;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Migrations.Model;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
	public sealed partial class InitialCreate : DbMigration, IMigrationMetadata
	{
		/// <summary>
		/// The class declares no fields, so an instance carries no state and any instance gives the
		/// same columns for the same builder.
		/// </summary>
		[Serializable]
		private sealed class ColumnFactories
		{
			/// <summary>
			/// Returns seventeen columns in a fixed order, since position is all that tells them
			/// apart.
			/// </summary>
			internal global::af<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel> ColumnsWithQuantity(ColumnBuilder c)
			{
				// The decimal column uses precision 18 and scale 2, so it holds up to sixteen
				// digits before the point and two after, as in 1234.56. Columns that set no
				// nullable flag, such as the first two DateTimeOffsets, keep the builder's default
				// and may be null.
				return new global::af<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
					c.Int(nullable: false, identity: true),
					c.String(nullable: false),
					c.Decimal(nullable: false, precision: 18, scale: 2),
					c.DateTimeOffset(precision: 7),
					c.DateTimeOffset(precision: 7),
					c.Int(nullable: false),
					c.String(nullable: false, maxLength: 50),
					c.String(nullable: false, maxLength: 50),
					c.Int(nullable: false),
					c.String(nullable: false, maxLength: 50),
					c.Int(nullable: false),
					c.Boolean(nullable: false),
					c.Int(nullable: false),
					c.String(nullable: false, maxLength: 50),
					c.DateTimeOffset(nullable: false, precision: 7),
					c.String(nullable: false, maxLength: 50),
					c.DateTimeOffset(nullable: false, precision: 7));
			}

			/// <summary>
			/// Returns fifteen columns, including one non-null short and one string with no length
			/// limit.
			/// </summary>
			internal global::ag<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel> ColumnsWithText(ColumnBuilder c)
			{
				// The third column, c.String(), sets neither length nor nullability, so it keeps
				// the builder's defaults, while every other string here is required and capped at
				// 50.
				return new global::ag<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
					c.Int(nullable: false, identity: true),
					c.Int(nullable: false),
					c.String(),
					c.Short(nullable: false),
					c.DateTimeOffset(precision: 7),
					c.Int(nullable: false),
					c.Int(nullable: false),
					c.String(nullable: false, maxLength: 50),
					c.Int(nullable: false),
					c.Boolean(nullable: false),
					c.Int(nullable: false),
					c.String(nullable: false, maxLength: 50),
					c.DateTimeOffset(nullable: false, precision: 7),
					c.String(nullable: false, maxLength: 50),
					c.DateTimeOffset(nullable: false, precision: 7));
			}

			/// <summary>
			/// Returns fifteen columns, four of them shorts.
			/// </summary>
			internal global::ah<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel> ColumnsWithShorts(ColumnBuilder c)
			{
				// The four shorts after the identity column set no nullable flag, unlike the int
				// and bool columns, which all pass nullable: false.
				return new global::ah<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
					c.Int(nullable: false, identity: true),
					c.Short(),
					c.Short(),
					c.Short(),
					c.Short(),
					c.String(nullable: false, maxLength: 50),
					c.Int(nullable: false),
					c.String(nullable: false, maxLength: 50),
					c.Int(nullable: false),
					c.Boolean(nullable: false),
					c.Int(nullable: false),
					c.String(nullable: false, maxLength: 50),
					c.DateTimeOffset(nullable: false, precision: 7),
					c.String(nullable: false, maxLength: 50),
					c.DateTimeOffset(nullable: false, precision: 7));
			}

			/// <summary>
			/// Returns seventeen columns with more string columns than any other set here.
			/// </summary>
			internal global::ai<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel> ColumnsWithReferences(ColumnBuilder c)
			{
				// The fourth column is capped at 50 characters but may be null. The eighth and
				// ninth columns set no length or nullability, so they take the builder's defaults.
				return new global::ai<ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel, ColumnModel>(
					c.Int(nullable: false, identity: true),
					c.Int(nullable: false),
					c.String(nullable: false, maxLength: 50),
					c.String(maxLength: 50),
					c.String(nullable: false, maxLength: 50),
					c.String(nullable: false, maxLength: 50),
					c.Int(nullable: false),
					c.String(),
					c.String(),
					c.String(nullable: false, maxLength: 50),
					c.Int(nullable: false),
					c.Boolean(nullable: false),
					c.Int(nullable: false),
					c.String(nullable: false, maxLength: 50),
					c.DateTimeOffset(nullable: false, precision: 7),
					c.String(nullable: false, maxLength: 50),
					c.DateTimeOffset(nullable: false, precision: 7));
			}
		}
	}
}
