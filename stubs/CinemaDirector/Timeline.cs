// Stand-in for Cinema Director's timeline items (CinemaDirector: TimelineItem, TimelineAction, CinemaActorAction,
// ActorTrackGroup, CinemaAudio, CutsceneItemAttribute, CutsceneItemGenre). A plain stand-in: an action lives on a
// GameObject under its Cutscene, and its actor is the Actor of the ActorTrackGroup it sits under.
using System;
using UnityEngine;

namespace CinemaDirector {
    public enum CutsceneItemGenre { ActorItem, MecanimItem }

    [AttributeUsage(AttributeTargets.Class)]
    public class CutsceneItemAttribute : Attribute {
        public CutsceneItemAttribute(string category, string label, params CutsceneItemGenre[] genres) { }
    }

    public class ActorTrackGroup : MonoBehaviour {
        [SerializeField] Transform actor;
        public Transform Actor { get { return actor; } set { actor = value; } }
    }

    public abstract class TimelineItem : MonoBehaviour {
        [SerializeField] protected float firetime;
        public float Firetime { get { return firetime; } set { firetime = Mathf.Max(0f, value); } }
    }

    public abstract class TimelineAction : TimelineItem {
        [SerializeField] protected float duration;
        public float Duration { get { return duration; } set { duration = Mathf.Max(0f, value); } }
    }

    public abstract class CinemaActorAction : TimelineAction {
        internal bool triggered, ended;

        public abstract void Trigger(GameObject actor);
        public virtual void UpdateTime(GameObject actor, float time, float deltaTime) { }
        public abstract void End(GameObject actor);

        internal GameObject Actor {
            get {
                ActorTrackGroup group = GetComponentInParent<ActorTrackGroup>();
                return group != null && group.Actor != null ? group.Actor.gameObject : null;
            }
        }
    }

    public class CinemaAudio : TimelineAction {
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
    }
}
