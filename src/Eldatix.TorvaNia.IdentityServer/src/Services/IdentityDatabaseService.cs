/*
 * Base for database services that saves through a shared DbContext and recovers from optimistic
 * concurrency conflicts by refreshing the conflicting entry and retrying.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Eldatix.TorvaNia.IdentityServer.Services;

internal abstract class IdentityDatabaseService
{
    private readonly DbContext _dbContext;
    private readonly ILogger<IdentityDatabaseService> _logger;
    
    protected IdentityDatabaseService(DbContext dbContext, ILogger<IdentityDatabaseService> logger)
    {
        _dbContext = dbContext;
        _logger = logger;
    }

    /// <summary>
    /// Runs the change, saves it and returns the SaveChanges count. A concurrency conflict, thrown
    /// directly or as an inner exception, triggers a retry.
    /// </summary>
    protected int WithSaveChanges(Action changeMethod)
    {
        try
        {
            changeMethod();

            return _dbContext.SaveChanges();
        }
        catch (Exception e)
            when (e is DbUpdateConcurrencyException 
                  || e.InnerException is DbUpdateConcurrencyException)
        {
            var exception = (e as DbUpdateConcurrencyException ?? e.InnerException as DbUpdateConcurrencyException)!;
            // Single throws when the conflict involves more than one entry.
            var entity = exception.Entries.Single();
            
            _logger.LogWarning("Resolving update concurrency exception by reloading entity '{Entity}' from the database.", 
                entity);
                
            // Reloading the original values makes the next save compare against the row as it is
            // now in the database.
            entity.OriginalValues.SetValues(entity.GetDatabaseValues());

            if (entity.OriginalValues.Properties.Any(x => x.Name == "Version"))
            {
                entity.CurrentValues["Version"] = entity.OriginalValues["Version"];
            }
            
            // Each retry runs changeMethod again before saving.
            return WithSaveChanges(changeMethod);
        }
    }
}
