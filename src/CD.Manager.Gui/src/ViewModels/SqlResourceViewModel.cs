namespace Eldatix.CD.Manager.Gui.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using Eldatix.CD.Deployment.Contract.Module;
    using Eldatix.CD.Manager.Configuration;
    using Eldatix.CD.Manager.Gui.Helpers;
    using Eldatix.CD.Manager.Gui.Localization;

    /// <summary>
    /// SQL resource settings view model.
    /// </summary>
    internal class SqlResourceViewModel : ResourceViewModel
    {
        private readonly SqlResources _sqlResources;

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlResourceViewModel" /> class.
        /// </summary>
        /// <param name="resource">Underlying resource.</param>
        /// <param name="sqlResources">Holder for SQL databases configuration.</param>
        public SqlResourceViewModel(Resource resource, SqlResources sqlResources)
            : base(resource)
        {
            this._sqlResources = sqlResources;
        }

        /// <summary>
        /// Gets the connection string for resource SQL database.
        /// </summary>
        /// <returns>The connection string if resource is SQL Database.</returns>
        public override string ConnectionString
        {
            get
            {
                // Only the getter is overridden. Reads come from the SQL resource holder, while an
                // assignment still goes through the base setter into Resource.ConnectionString.
                return this._sqlResources.GetConnectionString(this.Resource);
            }
        }

        /// <summary>
        /// Validates the resource data.
        /// </summary>
        /// <returns>Collection of validation failures if any, empty collection otherwise.</returns>
        public override List<string> Validate()
        {
            var list = new List<string>();

            // Unmanaged resources are not checked, and their list stays empty.
            if (this.Resource.IsManaged)
            {
                // The checks form one else-if chain, so at most one message is reported per
                // resource. The empty check must stay first because First() below throws on an
                // empty string. Example: "9db" fails the first-character rule and "my db" fails
                // the special-character rule.
                if (string.IsNullOrWhiteSpace(this.Name))
                {
                    list.Add(this.Alias + " - " + LocalizedStrings.EmptySqlDbName);
                }
                else if (this.Name.Length > 128)
                {
                    // Up to 128 characters are allowed; 129 fail.
                    list.Add(this.Alias + " - " + LocalizedStrings.SqlDbNameTooLong);
                }
                else if (!char.IsLetter(this.Name.First()) && this.Name.First() != '_')
                {
                    // char.IsLetter accepts any Unicode letter, not only ASCII; an underscore is
                    // the only other allowed first character.
                    list.Add(this.Alias + " - " + LocalizedStrings.FirstCharDbNameMustBeLetter);
                }
                else if (this.Name.Intersect(" \\,:;'&").Any())
                {
                    // Reached when the name contains any of space, backslash, comma, colon,
                    // semicolon, apostrophe or ampersand.
                    list.Add(this.Alias + " - " + LocalizedStrings.SpecialCharNotAllowed);
                }
                else if (!ValidationHelper.ValidateSqlReservedKeywords(this.Name.ToUpper()))
                {
                    // The keyword lookup receives the name upper-cased with the current culture.
                    list.Add(this.Alias + " - " + LocalizedStrings.DbNameDefaultKeywords);
                }
            }

            return list;
        }
    }
}
