/*
 * Reads and creates translation entries through an Entity Framework DbContext. New entries start
 * at version 1 and are saved at once.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories.Administration;

namespace Eldatix.TorvaNia.Stock.Infrastructure.Administration
{
    public class TranslationEntryDbRepository : ITranslationEntryRepository
    {
        protected const int InitialVersion = 1;

        private readonly DbContext _context;

        public TranslationEntryDbRepository(DbContext context)
        {
            _context = context;
        }

        public IQueryable<TranslationEntry> Get()
        {
            return _context.Set<TranslationEntry>();
        }

        /// <summary>
        /// Returns the first entry that matches both culture code and text, or null if none does.
        /// </summary>
        public TranslationEntry Get(string cultureCode, string translation)
        {
            return _context.Set<TranslationEntry>()
                .FirstOrDefault(entry => entry.CultureCode == cultureCode && entry.Translation == translation);
        }

        public TranslationEntry Add(string cultureCode, string translation)
        {
            var newEntry = new TranslationEntry
            {
                CultureCode = cultureCode,
                Translation = translation,
                LastModified = DateTimeOffset.UtcNow,
                Version = InitialVersion

            };

            // SaveChanges runs on every Add, so each new entry is written on its own rather than
            // batched with other pending changes.
            var translationEntry = _context.Set<TranslationEntry>().Add(newEntry);
            _context.SaveChanges();

            return translationEntry;
        }

        /// <summary>
        /// Searches only entities the context already tracks, without a database query; several
        /// tracked matches make SingleOrDefault throw.
        /// </summary>
        protected TranslationEntry FindLocal(string id)
        {
            return _context.Set<TranslationEntry>().Local.SingleOrDefault(entity => entity.Id == id);
        }

        /// <summary>
        /// Tracked entities take precedence; the database is queried only when none of them has the
        /// id.
        /// </summary>
        public virtual TranslationEntry Find(string id)
        {
            return this.FindLocal(id) ?? Get().SingleOrDefault(x => x.Id == id);
        }
    }
}
