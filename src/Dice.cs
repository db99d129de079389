using System;
using UnityEngine;

[Serializable]
public class Dice {
    public static Dice d11;
    public static Dice d12;
    public static Dice d13;

	public Dice (int amount, int sides) {
		this.amount = amount;
		this.sides = sides;
        shift = 0;
	}

    public Dice (int amount, int sides, int shift)
    {
        this.amount = amount;
        this.sides = sides;
        this.shift = shift;
    }

    public Dice (Dice other) {
		amount = other.amount;
		sides = other.sides;
        shift = other.shift;
    }
	
	static Dice () {
		d11 = new Dice (1, 1);
		d12 = new Dice (1, 2);
        d13 = new Dice (1, 3);
    }

	public int Roll () {
        int result = shift;

		for (int i = 0; i < amount; i++) {
			result += UnityEngine.Random.Range (1, sides + 1);
		}

        return result;
	}

    /// <summary>
    /// A rough ordering by maximum roll and shift; it is not the same as comparing expected values.
    /// </summary>
    public bool IsBetterThan (Dice other) {
        // The maximum here ignores shift: 1d4+4 gives 4.
        int maxRoll = amount * sides;
        int maxRollOther = other.amount * other.sides;

        // If maxRoll can't be equal maxRollOther (e.g. 1d12 > 1d4+4) and other.shift is less than half of maxRoll
        if (maxRoll > maxRollOther && other.shift < maxRoll / 2) {
            return true;
        }

        // If maxRoll is the same
        if (maxRoll == maxRollOther) {
            // If we have more dice or the same amount of dice as other but better shift
            if (amount > other.amount || shift > other.shift) {
                return true;
            }
        }

        // If other's maxRoll can't be equal maxRoll (e.g. 1d4+2 < 1d12) and our shift is more than half of other's maxRoll
        if (maxRoll < maxRollOther && shift > maxRollOther / 2) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Formats as 2d6+1, or 2d6. One-sided dice show only the count, so 3d1 reads "3".
    /// </summary>
    public string AsString () {
        if (shift != 0) {
            return amount + "d" + sides + "+" + shift;
        }

        if (sides == 1) {
            return amount + string.Empty;
        }

        return amount + "d" + sides;
    }

    public int amount;
    public int sides;
    public int shift;
}
