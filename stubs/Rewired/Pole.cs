// Stand-in for Rewired.Pole: the side of an axis an element contributes to.
namespace Rewired;

public enum Pole { Positive = 0, Negative = 1 }
