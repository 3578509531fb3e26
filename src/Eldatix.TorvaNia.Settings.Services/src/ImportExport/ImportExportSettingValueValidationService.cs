/*
 * Validates setting values arriving through import/export. Every add and delete is rejected, and
 * each update is checked with rules chosen by its setting id. For an update batch, the login retry
 * pair is resolved from the batch first and otherwise from stored settings. Item custom fields are
 * fetched from the stock administration client only when an item-identification setting has a
 * value matching the custom-field pattern. The per-entity results are then passed to
 * AggregateCritical together with the base class's ValidateUpdateMany. Single-entity updates go
 * through the same batch path.
 */
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.Lookups;
using Eldatix.TorvaNia.Domain.Model.Validation;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.Extensions;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Settings.Contracts;
using Eldatix.TorvaNia.Settings.Contracts.ImportExport;
using Eldatix.TorvaNia.Settings.Crosscutting;
using Eldatix.TorvaNia.Stock.Administration.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace Eldatix.TorvaNia.Settings.Services.ImportExport
{
    /// <summary>
    /// Extends the generic setting validation with import/export rules and exposes batch entry
    /// points for adds, deletes and updates.
    /// </summary>
    public class ImportExportSettingValueValidationService : SettingValueValidationService, IImportExportSettingValueValidationService
    {
        private const string IdMaxNumberOfLoginAttempts = "MaxNumberOfLoginAttempts";
        private const string IdRetryPolicyForLogin = "RetryPolicyForLogin";

        /// <summary>
        /// The client is built on first use, so batches that never need custom fields never call
        /// the factory.
        /// </summary>
        private readonly Lazy<IStockAdministrationClient> _stockClientLazy;

        private IStockAdministrationClient StockClient => this._stockClientLazy.Value;

        public ImportExportSettingValueValidationService(
          ISettingValueService service,
          IStockAdministrationClientFactory stockClientFactory)
          : base(service)
        {
            // The factory call is deferred until StockClient is first read, which happens only
            // when HasCustomFields returns true in ValidateUpdateMany.
            this._stockClientLazy = new Lazy<IStockAdministrationClient>((Func<IStockAdministrationClient>)(() => stockClientFactory.Create()));
        }

        public IDictionary<SettingValue, EntityValidationResult> ValidateBeforeAddMany(
          IReadOnlyCollection<SettingValue> entities)
        {
            // Imports cannot create settings, so every entity in the batch is mapped to the same
            // critical result without being inspected.
            return entities.ToDictionary((Func<SettingValue, SettingValue>)(x => x), (Func<SettingValue, EntityValidationResult>)(y => EntityValidationServiceBase.Critical("SettingAddingNotAllowed")));
        }

        public IDictionary<SettingValue, EntityValidationResult> ValidateBeforeDeleteMany(
          IReadOnlyCollection<SettingValue> entities)
        {
            // Settings cannot be removed through import either; each entity gets the same critical
            // result.
            return entities.ToDictionary((Func<SettingValue, SettingValue>)(x => x), (Func<SettingValue, EntityValidationResult>)(y => EntityValidationServiceBase.Critical("SettingDeletionNotAllowed")));
        }

        public IDictionary<SettingValue, EntityValidationResult> ValidateBeforeUpdateMany(
          IReadOnlyCollection<SettingValue> entities)
        {
            // Delegates to the overridden ValidateUpdateMany below, so the public entry point and
            // the base pipeline share one rule set.
            return this.ValidateUpdateMany(entities);
        }

        protected override IDictionary<SettingValue, EntityValidationResult> ValidateUpdateMany(
          IReadOnlyCollection<SettingValue> entities)
        {
            // A null or empty batch gives an empty dictionary before any stored settings are read
            // or the stock client is called.
            if (entities == null || !entities.Any<SettingValue>())
                return (IDictionary<SettingValue, EntityValidationResult>)new Dictionary<SettingValue, EntityValidationResult>();
            // Both keys are always added, but a value is null when the setting is neither in the
            // batch nor found by the service. A value from the batch wins, so a batch that sets
            // RetryPolicyForLogin to true and MaxNumberOfLoginAttempts to 3 is validated against
            // these new values, not the stored ones.
            Dictionary<string, SettingValue> settingsCache = new Dictionary<string, SettingValue>()
            {
                {
                    "MaxNumberOfLoginAttempts",
                    entities.FirstOrDefault<SettingValue>((Func<SettingValue, bool>) (x => x.Id == "MaxNumberOfLoginAttempts")) ?? this._service.Get().SingleOrDefault<SettingValue>(x => x.Id == "MaxNumberOfLoginAttempts")
                },
                {
                    "RetryPolicyForLogin",
                    entities.FirstOrDefault<SettingValue>((Func<SettingValue, bool>) (x => x.Id == "RetryPolicyForLogin")) ?? this._service.Get().SingleOrDefault<SettingValue>(x => x.Id == "RetryPolicyForLogin")
                }
            };
            // Waits synchronously for the custom-field list; when no identification setting
            // references a custom field, an empty array is used and the remote call is skipped.
            IEnumerable<CustomFieldView> customFields = this.HasCustomFields((IReadOnlyCollection<SettingValue>)entities, ImportExportSettingValueService.ItemIdentificationEntities) ? (IEnumerable<CustomFieldView>)this.StockClient.GetItemCustomFieldsAsync().Result : Array.Empty<CustomFieldView>();
            // Each entity runs through the checks in order, and the first check that fails returns
            // its critical result. An entity that passes every check gets Ok.
            return EntityValidationResultExtensions.AggregateCritical<SettingValue>((IDictionary<SettingValue, EntityValidationResult>)entities.ToDictionary((Func<SettingValue, SettingValue>)(x => x), (Func<SettingValue, EntityValidationResult>)(entity =>
         {
              // Customer-group settings are logged and rejected before any value check runs.
              if (CustomerSettingsGroup.SettingIds.Contains(entity.Id))
              {
                  SettingsEventSource.Log.CustomerSettingCannotBeExternalyModified(entity.Id);
                  return EntityValidationServiceBase.Critical("InvalidSettingValue");
              }
              if (entity.Id == "Currency" && string.IsNullOrWhiteSpace(entity.Value))
                  return EntityValidationServiceBase.Critical("InvalidSettingValue", entity.Id);
              if (entity.Id == "DateTimeFormat" && string.IsNullOrWhiteSpace(entity.Value))
                  return EntityValidationServiceBase.Critical("InvalidSettingValue", entity.Id);
              if (entity.Id == "ReasonCodeForScrap" && string.IsNullOrWhiteSpace(entity.Value))
                  return EntityValidationServiceBase.Critical("InvalidSettingValue", entity.Id);
              bool isRetryEnabled;
              if (entity.Id == "MaxNumberOfLoginAttempts")
              {
                  int maxAttempts;
                  // With retry enabled in the cache, a missing or non-numeric limit is invalid.
                  // For example, retry "true" with limit "abc" fails here, while retry "false"
                  // lets "abc" pass this check.
                  if (settingsCache.ContainsKey("RetryPolicyForLogin") && bool.TryParse(settingsCache["RetryPolicyForLogin"]?.Value, out isRetryEnabled) && isRetryEnabled && (string.IsNullOrEmpty(entity.Value) || !int.TryParse(entity.Value, out maxAttempts)))
                      return EntityValidationServiceBase.Critical("InvalidSettingValue", entity.Id);
                  // A parsed limit of 0 or below is always rejected, whatever the retry policy:
                  // "0" gives InvalidMaxNoOfLoginAttempts.
                  if (int.TryParse(entity.Value, out maxAttempts) && maxAttempts <= 0)
                      return EntityValidationServiceBase.Critical("InvalidMaxNoOfLoginAttempts", entity.Id);
              }
              // Enabling retry is checked against the limit in the cache, which is either the
              // batch value or the stored one.
              if (entity.Id == "RetryPolicyForLogin" && bool.TryParse(entity.Value, out isRetryEnabled) && (isRetryEnabled && settingsCache.ContainsKey("MaxNumberOfLoginAttempts")))
              {
                  int maxAttempts;
                  // A null cached limit fails TryParse, so enabling retry with no limit available
                  // is rejected, and so is a limit of "-1".
                  if (!int.TryParse(settingsCache["MaxNumberOfLoginAttempts"]?.Value, out maxAttempts) || maxAttempts <= 0)
                      return EntityValidationServiceBase.Critical("InvalidMaxNoOfLoginAttempts", entity.Id);
              }
              // Empty single addresses are allowed; only a non-blank value must parse as a mail
              // address.
              if (entity.Id == "Email" || entity.Id == "SmsEmail")
              {
                  if (!string.IsNullOrWhiteSpace(entity.Value) && !this.IsEmailValid(entity.Value))
                      return EntityValidationServiceBase.Critical("InvalidSettingValue", entity.Id);
              }
              // These settings hold several addresses separated by '|'.
              if (entity.Id == "LockedAccountsNotificationRecipients" || entity.Id == "Receivers" || (entity.Id == "NotificationEmails" || entity.Id == "EventNotificationReceivers"))
              {
                  if (!string.IsNullOrWhiteSpace(entity.Value))
                  {
                      string[] recipients = entity.Value.Split('|');
                      if (((IEnumerable<string>)recipients).Any<string>())
                      {
                          foreach (string recipient in recipients)
                          {
                              if (string.IsNullOrWhiteSpace(recipient) || !this.IsEmailValid(recipient))
                                  return EntityValidationServiceBase.Critical("InvalidSettingValue", entity.Id);
                          }
                      }
                  }
              }
              // Any non-null value is refused, including an empty string.
              if (entity.Id == "CustomOrderIdCurrentValue" && entity.Value != null)
                  return EntityValidationServiceBase.Critical("CustomOrderIdCurrentValueCannotBeSet", entity.Id);
              if (entity.Id == "TimePeriodForReturnConsumableItems")
              {
                  int returnPeriod;
                  // int.Parse runs only after TryParse has succeeded, so it cannot throw here.
                  // "-1" is rejected, while "0" is accepted.
                  if (!int.TryParse(entity.Value, out returnPeriod) || int.Parse(entity.Value) < 0)
                      return EntityValidationServiceBase.Critical("InvalidSettingValue", entity.Id);
              }
              // Only string settings with a '|'-separated list of allowed values are checked
              // against that list.
              if (entity.DataType == "String" && !string.IsNullOrEmpty(entity.AllowedValues))
              {
                  string[] reqularAllowedValues = entity.AllowedValues.Split('|');
                  // Item-identification settings may also name a non-boolean custom field, so
                  // those ids are added to the list used in error messages.
                  if (ImportExportSettingValueService.ItemIdentificationEntities.Any<string>((Func<string, bool>)(x => string.Equals(entity.Id, x, StringComparison.Ordinal))))
                  {
                      List<string> allowedValues = new List<string>();
                      allowedValues.AddRange((IEnumerable<string>)reqularAllowedValues);
                      // Boolean custom fields are left out of the list shown to the user, because
                      // ValidateCustomFields rejects them anyway.
                      allowedValues.AddRange(customFields.Where<CustomFieldView>((Func<CustomFieldView, bool>)(x => x.Type != CustomFieldType.Boolean)).Select<CustomFieldView, string>((Func<CustomFieldView, string>)(c => c.Id)));
                      reqularAllowedValues = allowedValues.ToArray();
                  }
                  // A blank value is rejected and the message lists every allowed value, including
                  // custom-field ids when they apply.
                  if (string.IsNullOrEmpty(entity.Value))
                      return EntityValidationServiceBase.Critical("InvalidSettingValueValidValues", entity.Id, (IDictionary<string, string>)new Dictionary<string, string>()
                {
                  {
                    "%VALID_VALUES%",
                    string.Join(", ", reqularAllowedValues)
                  }
                });
                  // The value is matched only against the declared AllowedValues. With "A|B" and
                  // value "C", or a custom-field value, the check falls through to
                  // ValidateCustomFields.
                  if (!((IEnumerable<string>)entity.AllowedValues.Split('|')).Contains<string>(entity.Value))
                  {
                      EntityValidationResult validationResult = this.ValidateCustomFields(entity, customFields, reqularAllowedValues);
                      if (validationResult.IsCritical)
                          return validationResult;
                  }
              }
              return EntityValidationServiceBase.Ok();
          })), new Func<IReadOnlyCollection<SettingValue>, IDictionary<SettingValue, EntityValidationResult>>(base.ValidateUpdateMany));
        }

        public override EntityValidationResult ValidateBeforeUpdate(
          string id,
          SettingValue entity)
        {
            // Wraps the entity in a one-element batch and takes its single result, so the
            // custom-field lookup and the paired login rules apply as well.
            return this.ValidateUpdateMany((IReadOnlyCollection<SettingValue>)new SettingValue[1]
            {
        entity
            }).Single<KeyValuePair<SettingValue, EntityValidationResult>>().Value;
        }

        private bool HasCustomFields(
          IReadOnlyCollection<SettingValue> entities,
          HashSet<string> identificationFields)
        {
            // True only when some entity in the batch has an id in identificationFields and a
            // non-null value matching CustomFieldsValuePattern. This decides whether the stock
            // client is contacted.
            if (entities != null && entities.Any<SettingValue>() && identificationFields != null && identificationFields.Any<string>() && entities.Any<SettingValue>((Func<SettingValue, bool>)(x => identificationFields.Contains(x.Id) && x.Value != null && Regex.IsMatch(x.Value, CustomFieldsValuePattern))))
                return true;
            return false;
        }

        private EntityValidationResult ValidateCustomFields(
          SettingValue entity,
          IEnumerable<CustomFieldView> customFields,
          string[] allowedValues)
        {
            // A value outside AllowedValues is accepted here only for an item-identification
            // setting whose value matches the custom-field pattern. Any other value goes to the
            // else branch and fails with the list of valid values.
            if (ImportExportSettingValueService.ItemIdentificationEntities.Any<string>((Func<string, bool>)(x => string.Equals(entity.Id, x, StringComparison.Ordinal))) && Regex.IsMatch(entity.Value, CustomFieldsValuePattern))
            {
                // The setting value carries the field id behind the "CustomField" text. For
                // "CustomField12", the lookup searches for a custom field with id "12".
                CustomFieldView customFieldView = customFields.FirstOrDefault<CustomFieldView>((Func<CustomFieldView, bool>)(x => x.Id == entity.Value.Replace("CustomField", string.Empty)));
                if (customFieldView == null)
                    return EntityValidationServiceBase.Critical("InvalidSettingValueValidValues", entity.Id, (IDictionary<string, string>)new Dictionary<string, string>()
          {
            {
              ValidValuesPlaceHolder,
              string.Join(", ", allowedValues)
            }
          });
                // A field that exists but is boolean cannot identify items and gets its own error
                // code.
                if (customFieldView.Type == CustomFieldType.Boolean)
                    return EntityValidationServiceBase.Critical("CustomFieldBoolNotAllowedForItemIdentification", entity.Id);
            }
            else
                return EntityValidationServiceBase.Critical("InvalidSettingValueValidValues", entity.Id, (IDictionary<string, string>)new Dictionary<string, string>()
        {
          {
            ValidValuesPlaceHolder,
            string.Join(", ", allowedValues)
          }
        });
            return EntityValidationServiceBase.Ok();
        }

        /// <summary>
        /// Parsing through MailAddress decides validity, so any exception from the constructor, for
        /// example on null, empty or malformed input, counts as invalid.
        /// </summary>
        private bool IsEmailValid(string value)
        {
            try
            {
                // The instance is discarded; only whether the constructor throws matters.
                new MailAddress(value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
