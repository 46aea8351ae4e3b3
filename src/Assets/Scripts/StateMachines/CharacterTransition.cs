using UnityEngine;

/// <summary>
/// An FSM transition bound to one Character. All transition behaviour comes from FSMTransition.
/// </summary>
public class CharacterTransition: FSMTransition
{
	/// <summary>
	/// target character the transition should apply to
	/// </summary>
	public Character Character;

	/// <summary>
	/// Initializes a new instance of the <see cref="CharacterTransition"/> class.
	/// </summary>
	/// <param name="fsm">finite state machine instance. Expects type: <see cref="CharacterMachine"/></param>
	/// <param name="transitionFrom">state in fsm this transition transitions from</param>
	/// <param name="transitionTo">state in fsm this transition transitions to</param>
	/// <param name="skipEnding">set to true means that the <see cref="FSMTransition.StopTransitioning()"/> will be invoked immediately after the <see cref="FSMTransition.StartTransition()"/>.</param>
	/// <param name="c">target character this transition applies to</param>
	public CharacterTransition (FSMMachine fsm, FSMState transitionFrom, FSMState transitionTo, bool skipEnding, Character c) : base (fsm, transitionFrom, transitionTo, skipEnding)
	{
		// Assigned after the base constructor has run, so code in the base constructor sees
		// Character as null.
		this.Character = c;
	}
}
