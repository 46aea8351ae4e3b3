// Stand-in for Unity's UnityEngine.StateMachineBehaviour: a script on an animator state. The stand-in's Animator calls
// OnStateEnter when Play enters a state it was attached to (Animator.AddStateBehaviour). Unity's base is ScriptableObject.
namespace UnityEngine {
    public abstract class StateMachineBehaviour : Object {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
