// Stand-in for Cinema Director's Cutscene (CinemaDirector.Cutscene). A plain stand-in: Play() makes it play for its
// Duration, advancing with Time.deltaTime in Update and driving the CinemaActorActions under it; then it finishes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CinemaDirector {
    public class Cutscene : MonoBehaviour {
        public enum CutsceneState { Inactive, Playing }

        [SerializeField] float duration = 30f;
        float runningTime;
        CutsceneState state = CutsceneState.Inactive;
        int playFrame;
        readonly List<CinemaActorAction> actions = new List<CinemaActorAction>();

        public float Duration { get { return duration; } set { duration = Mathf.Max(0f, value); } }
        public CutsceneState State { get { return state; } }

        public void Play() {
            if (state == CutsceneState.Playing) return;
            state = CutsceneState.Playing;
            runningTime = 0f;
            playFrame = Time.frameCount;
            actions.Clear();
            actions.AddRange(GetComponentsInChildren<CinemaActorAction>());
            foreach (CinemaActorAction a in actions) { a.triggered = false; a.ended = false; }
            Advance(0f);
        }

        // The frame Play() was called in has already started it at time 0.
        void Update() {
            if (state == CutsceneState.Playing && Time.frameCount > playFrame) Advance(Time.deltaTime);
        }

        void Advance(float deltaTime) {
            runningTime = Mathf.Min(runningTime + deltaTime, duration);
            foreach (CinemaActorAction a in actions.ToArray()) {
                if (a == null) continue;
                GameObject actor = a.Actor;
                if (actor == null) continue;
                float start = a.Firetime, end = a.Firetime + a.Duration;
                try {
                    if (!a.triggered && runningTime >= start) { a.triggered = true; a.Trigger(actor); }
                    if (!a.triggered || a.ended) continue;
                    if (runningTime >= end) { a.ended = true; a.End(actor); }
                    else a.UpdateTime(actor, runningTime - start, deltaTime);
                } catch (Exception e) { Debug.LogException(e); }
            }
            if (runningTime >= duration) Finish();
        }

        // Actions still running at the end are ended.
        void Finish() {
            foreach (CinemaActorAction a in actions) {
                if (a == null || !a.triggered || a.ended) continue;
                a.ended = true;
                GameObject actor = a.Actor;
                try { if (actor != null) a.End(actor); } catch (Exception e) { Debug.LogException(e); }
            }
            actions.Clear();
            state = CutsceneState.Inactive;
        }
    }
}
