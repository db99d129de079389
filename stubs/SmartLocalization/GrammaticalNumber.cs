// Stand-in for SmartLocalization.GrammaticalNumber: only named in a `using` alias, so it has no values.
namespace SmartLocalization;

public enum GrammaticalNumber { }
