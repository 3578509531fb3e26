/*
 * Converts between the location assignment rule enum and its text form, where the Undefined member
 * is written as "New" in both directions. The single-argument TextToRule wraps the out-error
 * overload and turns its error message into a thrown exception.
 */
using System;
namespace Eldatix.TorvaNia.Stock.Services.Helpers
{
  using Lookups = Eldatix.TorvaNia.Stock.Lookups;

  internal class AssignmentRuleConverter
  {
    public static string RuleToText(Lookups.LocationAssignmentRule assignmentRule)
    {
      // "New" takes the place of the Undefined name; every other member keeps its enum name.
      return assignmentRule == Lookups.LocationAssignmentRule.Undefined ? "New" : assignmentRule.ToString();
    }

    public static Lookups.LocationAssignmentRule TextToRule(string assignmentRule)
    {
      string error;

      var rule = TextToRule(assignmentRule, out error);

      if (error != null)
        throw new Exception(error);

      return rule;
    }

    public static Lookups.LocationAssignmentRule TextToRule(string assignmentRule, out string error)
    {
      error = null;

      if (assignmentRule == "New")
        return Lookups.LocationAssignmentRule.Undefined;

      try
      {
        // Enum.Parse here is case-sensitive, and it also accepts "Undefined" or a numeric string
        // without error; a null or unknown value throws and is caught below.
        return (Lookups.LocationAssignmentRule)Enum.Parse(typeof(Lookups.LocationAssignmentRule), assignmentRule);
      }
      catch (Exception)
      {
        // "New" is listed first because it is accepted but is not an enum name.
        var availableValues = "New," + string.Join(",", Enum.GetNames(typeof(Lookups.LocationAssignmentRule)));
        error = $"{assignmentRule} is not a valid value for LocationAssignmentRule. Possible values: {availableValues}";
      }

      // On failure the default enum value comes back with error set, so callers must check error,
      // not the result.
      return default(Lookups.LocationAssignmentRule);
    }
  }
}
