/// <summary>
/// A state named Idle that adds no behavior to the base state.
/// </summary>
public class WolfIdle : FSMState {
    public WolfIdle (FSMMachine fsm, Wolf wolf) : base (fsm) {
        stateName = "Idle";
    }
}
