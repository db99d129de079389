/*
 * Raises the named event through EventManager with no arguments.
 */
using UnityEngine;

public class Shouter : MonoBehaviour
{
	public void Shout(string what)
	{
		EventManager.TriggerEventNoArgs(what);
	}
}
