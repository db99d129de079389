// Stand-in for Rewired.AxisRange: the part of an axis an element is bound to.
namespace Rewired;

public enum AxisRange { Full = 0, Positive = 1, Negative = 2 }
