/*
 * Formats text for display by capitalising the first letter and shortening numbers of 1000 or more
 * to whole thousands.
 */
using UnityEngine;

public class StringFormatter {
	public StringFormatter () {}

	public string FirstLetterToUpper (string str) {
	    if (str == null)
	        return null;

	    if (str.Length > 1)
	        return char.ToUpper(str[0]) + str.Substring(1);

	    return str.ToUpper();
	}

	public string NumberToKs (int number) {
		if (number < 1000) {
			return number.ToString ();
		}

		// Integer division truncates, so 1999 becomes "1k".
		return (number / 1000).ToString () + "k";
	}
}
