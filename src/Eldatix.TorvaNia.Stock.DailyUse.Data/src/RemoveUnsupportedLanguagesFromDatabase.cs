/*
 * Entity Framework migration that removes translations whose culture code is not in
 * Language.SupportedLanguages, then adds a unique index on item translations. ItemTranslation rows
 * are deleted before the TranslationEntry rows they refer to.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity.Migrations;
    using System.Linq;
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
    using Domain.Model;

    public partial class RemoveUnsupportedLanguagesFromDatabase : DbMigration
    {
        public override void Up()
        {
            // Builds a quoted SQL list, e.g. en and de become 'en', 'de'; an empty list would
            // leave NOT IN () and fail.
            var supportedLanguages = string.Join(", ", Language
                .SupportedLanguages
                .Select(language => $"'{language}'"));

            Sql($@" DELETE 
                    FROM [Stock].[ItemTranslation]
                    WHERE [TranslationEntryInternalId] IN (
                        SELECT InternalId
                        FROM [Stock].[TranslationEntry]
                        WHERE [CultureCode] NOT IN ({supportedLanguages}));");

            Sql($@" DELETE 
                    FROM [Stock].[TranslationEntry]
                    WHERE [CultureCode] NOT IN ({supportedLanguages});");

            this.CreateEntityUniqueIndex("UQ_ItemTranslation", "Stock", "ItemTranslation", new[]
            {
                "CustomerId",
                "TranslationEntryInternalId",
                "ItemInternalId"
            }, ignoreDeletedEntities: true);
        }
        
        /// <summary>
        /// Down is empty, so deleted rows and the index stay.
        /// </summary>
        public override void Down()
        {
        }
    }
}
