/*
 * String-keyed state machine. A table maps (current state, command) pairs to the next state.
 * MoveNext applies one and records the prior state, while SetCurrentState jumps outside the table.
 * RegularFsm builds the monster table starting at "dormant".
 */
using System;
using System.Collections.Generic;

public class FSM
{
	private Dictionary<FSM.StateTransition, string> transitions;

	public string currentState { get; private set; }
	public string previousState { get; private set; }

	public FSM(string initialState, Dictionary<FSM.StateTransition, string> transitions)
	{
		// Both start equal, so previousState has a value before any move.
		previousState = currentState = initialState;
		this.transitions = transitions;
	}
	public static FSM RegularFsm()
	{
		string initialState = "dormant";
		Dictionary<FSM.StateTransition, string> dictionary = new Dictionary<FSM.StateTransition, string>();
		dictionary.Add(new FSM.StateTransition("dormant", "wokeUp"), "wandering");
		dictionary.Add(new FSM.StateTransition("wandering", "fellAsleep"), "dormant");
		dictionary.Add(new FSM.StateTransition("wandering", "targetFound"), "attacking");
		dictionary.Add(new FSM.StateTransition("attacking", "targetLost"), "searching");
		dictionary.Add(new FSM.StateTransition("searching", "targetFound"), "attacking");
		dictionary.Add(new FSM.StateTransition("searching", "targetForgotten"), "wandering");
		// Nothing in this table leads into "ambushing"; that state is reached only through
		// SetCurrentState.
		dictionary.Add(new FSM.StateTransition("ambushing", "targetFound"), "attacking");
		return new FSM(initialState, dictionary);
	}

	public string GetNext(string command)
	{
		FSM.StateTransition key = new FSM.StateTransition(this.currentState, command);
		string result;
		if (!this.transitions.TryGetValue(key, out result))
		{
			// An unlisted pair throws, e.g. "dormant" with "targetFound".
			throw new InvalidOperationException("Invalid transition: " + this.currentState + " -> " + command);
		}
		return result;
	}

	public string MoveNext(string command)
	{
		previousState = currentState;
		currentState = GetNext(command);

		return currentState;
	}

	/// <summary>
	/// Skips the transition table, so any string is accepted.
	/// </summary>
	public void SetCurrentState(string state) {
		previousState = currentState;
		currentState = state;
	}

	public class StateTransition
	{
		private readonly string currentState;
		private readonly string command;

		public StateTransition(string currentState, string command)
		{
			this.currentState = currentState;
			this.command = command;
		}

		public override int GetHashCode()
		{
			// Equal pairs hash equally, as Dictionary lookup needs; a null state or command throws
			// here.
			return 17 + 31 * this.currentState.GetHashCode() + 31 * this.command.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			FSM.StateTransition other = obj as FSM.StateTransition;
			// Ordinal string equality on both parts; null or another type compares unequal.
			return other != null && this.currentState.Equals(other.currentState) && this.command.Equals(other.command);
		}
	}
}
