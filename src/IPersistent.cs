/*
 * Saves state into, and restores state from, a string-keyed dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IPersistent {
		
	void SaveToDictionary (Dictionary<string, object> dictionary);
	void LoadFromDictionary (Dictionary<string, object> dictionary);
}
