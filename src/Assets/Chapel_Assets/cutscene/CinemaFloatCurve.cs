/*
 * Drives an animator float parameter across a cutscene action's span. Trigger sets From, each time
 * update lerps toward To by the elapsed fraction, and End sets To. Each call finds the first
 * Animator in the actor's children and does nothing if there is none.
 */
using UnityEngine;
namespace CinemaDirector
{
	/// <summary>
	/// Sets a float value on an mecanim animator paramter
	/// </summary>
	[CutsceneItem("Animator", "Set Float(Time)", new CutsceneItemGenre[] { CutsceneItemGenre.ActorItem, CutsceneItemGenre.MecanimItem })]
	public class CinemaFloatCurve : CinemaActorAction
	{
		public string FloatName;       
		public float From;
        public float To = 1;
        public CinemaFloatCurve()
		{
		}

		public override void End(GameObject actor)
		{
			Animator animator = actor.GetComponentInChildren<Animator>();
			if (animator == null) return;
            animator.SetFloat(FloatName, To);
        }

		public override void Trigger(GameObject actor)
		{
			Animator animator = actor.GetComponentInChildren<Animator>();
			if (animator == null) return;
            animator.SetFloat(FloatName, From);
        }

		public override void UpdateTime(GameObject actor, float time, float deltaTime)
		{
			Animator animator = actor.GetComponentInChildren<Animator>();
			if (animator == null) return;

            // With duration 4 and time 1 the fraction is 0.25, so From 0 and To 1 gives 0.25.
            // Mathf.Lerp clamps fractions outside 0..1.
            float lerpValue = time / duration;
            animator.SetFloat(FloatName, Mathf.Lerp(From, To, lerpValue));
        }
    }
}
