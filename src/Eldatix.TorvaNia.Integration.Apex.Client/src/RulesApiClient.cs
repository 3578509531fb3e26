/*
 * Wraps the Apex rules REST endpoints: dispense rules, allocation codes under a rule, allocation
 * instances under a code, and assignment of rules to sites. Every method follows one pattern: it
 * builds a request path and, for POST, an anonymous request object; it logs the call with the base
 * class Token; it runs the HTTP call through ProcessApiRequestAsync with an anonymous response
 * template; then it logs the response. The template only fixes the shape of the typed result, and
 * a non-empty message field in that result is raised as ApexApiException. The ids returned by one
 * method feed the next: a rule id goes to the allocation code calls and to site assignment, and a
 * code id goes to the instance calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Eldatix.TorvaNia.Integration.Apex.Client.Contracts;
using Eldatix.TorvaNia.Integration.Apex.Client.Exceptions;
using Eldatix.TorvaNia.Integration.Apex.Client.Models;

namespace Eldatix.TorvaNia.Integration.Apex.Client
{
  /// <summary>
  /// HTTP access, credentials and Token all come from ApexApiClient; this class only shapes
  /// requests and reads replies.
  /// </summary>
  internal sealed class RulesApiClient : ApexApiClient, IRulesApiClient
  {
    /// <summary>
    /// Both credentials go unchanged to the base constructor, and this class keeps no state of its
    /// own.
    /// </summary>
    public RulesApiClient(string clientId, string clientSecret) : base(clientId, clientSecret)
    { }

    public async Task<string> CreateDispenseRuleAsync(string name, string description, string prompt, bool simpleRule)
    {
      // The property names of this anonymous object, including their lowercase spelling, are the
      // keys passed to ModelToStringContent, so renaming one changes the request body. A dispense
      // rule is always created with separateuserallocation false and exactly one English prompt
      // message.
      var requestModel = new
      {
        ruletype = RuleType.DISPENSE.ToString(),
        name = name,
        description = description,
        simplerule = simpleRule,
        separateuserallocation = false,
        messages = new []
                   {
                     new
                     {
                       language = Language.ENGLISH.ToString(),
                       prompt = prompt
                     }
                   }
      };
      // The empty strings are never sent; the object only gives the generic call a type, so the
      // awaited result has ruleId and message properties.
      var responseModel = new
                          {
                            ruleId = string.Empty, message = string.Empty
                          };

      var method = "rules";

      ApexClientEventSource.Log.CallingApiMethod("POST: " + method, requestModel, Token);

      // The result is assigned back to the same variable, which works because the call returns the
      // template's anonymous type.
      responseModel =
        await ProcessApiRequestAsync(() => ApiHttpClient.PostAsync(method, ModelToStringContent(requestModel)),
                                     responseModel);

      ApexClientEventSource.Log.GettingResponse(method, responseModel);

      // A reply that carries a message is treated as a failure, even if it also carries a rule id.
      if (!string.IsNullOrEmpty(responseModel?.message))
      {
        throw new ApexApiException(responseModel.message);
      }

      return responseModel.ruleId;
    }

    /// <summary>
    /// Looks up dispense rules by name and returns only their ids, so an empty collection means no
    /// matching rule.
    /// </summary>
    public async Task<IReadOnlyCollection<string>> GetDispenseRuleAsync(string name)
    {
      var responseModel = new
                          {
                            rules = new[]
                                    {
                                      new
                                      {
                                        ruleId = string.Empty
                                      }
                                    }
                          };

      // The name is percent-escaped and null becomes empty. For example, "Night shift" is sent as
      // ruleName=Night%20shift&ruleType=DISPENSE.
      var method = $"rules?ruleName={Uri.EscapeDataString(name ?? string.Empty)}&ruleType={RuleType.DISPENSE.ToString()}";

      ApexClientEventSource.Log.CallingApiMethod("GET: " + method, null, Token);

      responseModel =
        await ProcessApiRequestAsync(() => ApiHttpClient.GetAsync(method), responseModel);

      ApexClientEventSource.Log.GettingResponse(method, responseModel);

      // When the whole response is null, the null-conditional chain yields null and the caller
      // gets an empty array instead.
      return responseModel?.rules
                          .Select(rule => rule.ruleId)
                          .ToArray() ?? new string[] { };
    }

    /// <summary>
    /// Returns the ids of the allocation codes tied to one rule id, which is placed into the query
    /// unescaped.
    /// </summary>
    public async Task<IReadOnlyCollection<string>> GetRestrictionAllocationCodeAsync(string ruleId)
    {
      var responseModel = new
                          {
                            message = string.Empty, alloCodes = new[]
                                                                {
                                                                  new
                                                                  {
                                                                    alloCodeId = string.Empty
                                                                  }
                                                                }
                          };

      var method = $"allocodes?ruleId={ruleId}";

      ApexClientEventSource.Log.CallingApiMethod("GET: " + method, null, Token);

      responseModel =
        await ProcessApiRequestAsync(() => ApiHttpClient.GetAsync(method), responseModel);

      ApexClientEventSource.Log.GettingResponse(method, responseModel);

      // This lookup reads a message field, so a server error reported in the body throws instead
      // of returning an empty list.
      if (!string.IsNullOrEmpty(responseModel?.message))
      {
        throw new ApexApiException(responseModel.message);
      }

      // Both the response and its alloCodes array are null-checked, so either one missing yields
      // an empty array.
      return responseModel?.alloCodes?
                          .Select(x => x.alloCodeId)
                          .ToArray() ?? new string[] { };
    }

    public async Task<string> CreateRestrictionAllocationCodeAsync(string ruleId, string name, string description)
    {
      // Codes are created with ASSIGNEDOPTIONS validation, no creation on the fly, duplicates
      // allowed and capture off; these flags are fixed and cannot be set by the caller.
      var requestModel = new
      {
        ruleId = ruleId,
        name = name,
        description = description,
        validationtype = ValidationType.ASSIGNEDOPTIONS.ToString(),
        allowcreate = false,
        allowduplicates = true,
        capture = false
      };

      var responseModel = new
                          {
                            alloCodeId = string.Empty, message = string.Empty
                          };

      var method = "allocodes";

      ApexClientEventSource.Log.CallingApiMethod("POST: " + method, requestModel, Token);

      responseModel =
        await ProcessApiRequestAsync(() => ApiHttpClient.PostAsync(method, ModelToStringContent(requestModel)),
                                     responseModel);

      ApexClientEventSource.Log.GettingResponse(method, responseModel);

      if (!string.IsNullOrEmpty(responseModel?.message))
      {
        throw new ApexApiException(responseModel.message);
      }

      return responseModel.alloCodeId;
    }

    /// <summary>
    /// Searches the instances under one allocation code by name and returns their ids.
    /// </summary>
    public async Task<IReadOnlyCollection<string>> GetAllocationInstancesAsync(string allocationCodeId, string name)
    {
      var responseModel = new
                          {
                            message = string.Empty, alloinstances = new[]
                                                                    {
                                                                      new
                                                                      {
                                                                        alloinstanceid = string.Empty
                                                                      }
                                                                    }
                          };

      // The code id goes into the path segment as given, while the name is escaped the same way as
      // in the rule lookup.
      var method = $"allocodes/{allocationCodeId}/alloinstances?name={Uri.EscapeDataString(name ?? string.Empty)}";

      ApexClientEventSource.Log.CallingApiMethod("GET: " + method, null, Token);

      responseModel =
        await ProcessApiRequestAsync(() => ApiHttpClient.GetAsync(method), responseModel);

      ApexClientEventSource.Log.GettingResponse(method, responseModel);

      if (!string.IsNullOrEmpty(responseModel?.message))
      {
        throw new ApexApiException(responseModel.message);
      }

      return responseModel?.alloinstances?
                .Select(alloInstance => alloInstance.alloinstanceid)
                .ToArray() ?? new string[] { };
    }

    /// <summary>
    /// Adds one instance under the given code and returns the new instance id from the reply.
    /// </summary>
    public async Task<string> CreateAllocationInstanceAsync(string allocationCodeId, string name, string number, string description)
    {
      var requestModel = new
      {
        name = name,
        number = number,
        description = description
      };

      var responseModel = new
                   {
                    alloInstanceId = string.Empty, message = string.Empty
                   };


      var method = $"allocodes/{allocationCodeId}/alloinstances";

      ApexClientEventSource.Log.CallingApiMethod("POST: " + method, requestModel, Token);

      responseModel =
        await ProcessApiRequestAsync(() => ApiHttpClient.PostAsync(method, ModelToStringContent(requestModel)),
                                     responseModel);

      ApexClientEventSource.Log.GettingResponse(method, responseModel);

      if (!string.IsNullOrEmpty(responseModel?.message))
      {
        throw new ApexApiException(responseModel.message);
      }

      return responseModel.alloInstanceId;
    }

    /// <summary>
    /// Completes silently on success, so the only failure signal from the body is a non-empty
    /// message.
    /// </summary>
    public async Task DeleteAllocationInstanceAsync(string allocationCodeId, string allocationInstanceId)
    {
      var responseModel = new
      {
        message = string.Empty
      };

      var method = $"allocodes/{allocationCodeId}/alloinstances/{allocationInstanceId}";

      ApexClientEventSource.Log.CallingApiMethod("DELETE: " + method, null, Token);

      responseModel =
        await ProcessApiRequestAsync(() => ApiHttpClient.DeleteAsync(method),
                                     responseModel);

      ApexClientEventSource.Log.GettingResponse(method, responseModel);

      if (!string.IsNullOrEmpty(responseModel?.message))
      {
        throw new ApexApiException(responseModel.message);
      }
    }

    /// <summary>
    /// Links a rule to a site with a quantity limit and returns the site rule id.
    /// </summary>
    public async Task<string> AssignRuleToSiteAsync(string ruleId, string siteId, int limit)
    {
      // The limit is sent under the key Quantity, the only key in this file written with a capital
      // letter.
      var requestModel = new
      {
        ruleId = ruleId,
        siteId = siteId,
        Quantity = limit
      };

      // description is read into the template but not used after the message check.
      var responseModel = new
      {
        siteRuleId = string.Empty, message = string.Empty, description = string.Empty
      };

      var method = "siterules";

      ApexClientEventSource.Log.CallingApiMethod("POST: " + method, requestModel, Token);

      responseModel =
        await ProcessApiRequestAsync(() => ApiHttpClient.PostAsync(method, ModelToStringContent(requestModel)),
                                     responseModel);

      ApexClientEventSource.Log.GettingResponse(method, responseModel);

      if (!string.IsNullOrEmpty(responseModel?.message))
      {
        throw new ApexApiException(responseModel.message);
      }

      return responseModel.siteRuleId;
    }

    /// <summary>
    /// Lists the site's rule links and keeps only the dispense ones, mapped to SiteRule objects.
    /// </summary>
    public async Task<IReadOnlyCollection<SiteRule>> GetDispenseSiteRulesAsync(string siteId)
    {
      var responseModel = new
      {
        siteRules = new[]
                    {
                      new
                      {
                        siteRuleId = string.Empty, siteName = string.Empty, siteId = string.Empty, ruleType = string.Empty, ruleName = string.Empty, ruleId = string.Empty
                      }
                    }
      };

      var method = $"siterules?siteId={siteId}";

      ApexClientEventSource.Log.CallingApiMethod("GET: " + method, null, Token);

      responseModel =
        await ProcessApiRequestAsync(() => ApiHttpClient.GetAsync(method), responseModel);

      ApexClientEventSource.Log.GettingResponse(method, responseModel);

      // The filter compares ruleType to "DISPENSE" exactly, so a reply using another casing is
      // dropped. ruleType itself is not copied into SiteRule.
      return responseModel?.siteRules
                .Where(siteRule =>
                         siteRule.ruleType == RuleType.DISPENSE.ToString())
                .Select(siteRule =>
                          new SiteRule
                          {
                            SiteId = siteRule.siteId,
                            SiteName = siteRule.siteName,
                            SiteRuleId = siteRule.siteRuleId,
                            RuleId = siteRule.ruleId,
                            RuleName = siteRule.ruleName
                          }
                       ).ToArray() ?? new SiteRule[] { };
    }

    /// <summary>
    /// Member names are sent as strings through ToString, so renaming a member changes what the
    /// server receives.
    /// </summary>
    private enum RuleType
    {
      DISPENSE,
      RESTOCK,
      RECLAIM,
      ASSET
    }

    /// <summary>
    /// The wire value comes from the member name here too; CreateRestrictionAllocationCodeAsync
    /// sends "ASSIGNEDOPTIONS".
    /// </summary>
    private enum ValidationType
    {
      NOVALIDATION,
      MASK,
      COMMONOPTIONS,
      ASSIGNEDOPTIONS,
      PIN
    }
  }
}
