/*
 * Plays spoken lines on their own AudioSource objects. PlayDialogue loads the clip from the
 * audio-language folder and either plays it at once or, when asked to queue while anything is
 * playing or waiting, adds it to the queue. Each frame, Update keeps every speaker at its
 * location, scales its volume by the dialogue bus, ends lines whose clip has stopped, and starts
 * the oldest queued line once nothing is playing. End is the single exit for every request: it
 * destroys the speaker, marks the request finished and calls onEnd.
 */
using UnityEngine;
using System.Collections.Generic;

//Plays spoken lines: clips from Resources in the chosen audio language, heard at the speaker.
//A queued line waits until the lines playing now have ended. Tape lines are the recorded narration, heard everywhere.
public class DialogueSystem : MonoBehaviour {

	[System.Serializable]
	public class DialogueObject {
		public string soundClipName;
	}

	[System.Serializable]
	public class DialogueDatabase {
		public List<DialogueObject> allDialogueObjects = new List<DialogueObject>();
	}

	public delegate void DialogueEnded();

	public class DialogueRequest {
		public GameObject location;
		public bool finished = false; //Ended or aborted

		internal bool tape;
		internal float volume;
		internal AudioClip clip;
		internal AudioSource source;
		internal DialogueEnded onEnd;
	}

	private static DialogueSystem instance;

	public static DialogueSystem Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<DialogueSystem>();
			}
			if (instance == null) {
				instance = new GameObject("DialogueSystem").AddComponent<DialogueSystem>();
			}
			return instance;
		}
	}

	public static string audioFolderPath {
		get { return "Dialogue/" + GameSettings.Instance.AudioLanguage + "/"; }
	}

	public DialogueDatabase database = new DialogueDatabase();
	public List<DialogueRequest> currentlyPlaying = new List<DialogueRequest>();
	private List<DialogueRequest> queued = new List<DialogueRequest>();

	public static DialogueRequest PlayDialogue(string clipName, bool queue, bool tape, GameObject location, DialogueEnded onEnd = null, float volume = 1.0f) {
		AudioClip clip = Resources.Load<AudioClip>(audioFolderPath + clipName);
		if (clip == null) {
			Debug.LogWarning("No dialogue clip " + audioFolderPath + clipName);
			// A missing clip gives null and no request, so onEnd is never called; callers must
			// check.
			return null;
		}

		DialogueRequest request = new DialogueRequest();
		request.clip = clip;
		request.tape = tape;
		request.location = location;
		request.onEnd = onEnd;
		request.volume = volume;

		DialogueSystem system = Instance;
		// Checking the queue as well as the playing list keeps queued lines in order even in the
		// frame between one line ending and the next starting.
		if (queue && (system.currentlyPlaying.Count > 0 || system.queued.Count > 0)) {
			system.queued.Add(request);
		} else {
			system.Play(request);
		}
		return request;
	}

	//Ends the lines playing now and/or the queued ones; tape lines only when includeTape
	public static void AbortDialogue(bool stopPlaying, bool clearQueue, bool includeTape) {
		// Unlike Instance, this never creates a system, since a new one would have nothing to
		// abort.
		if (instance == null) {
			instance = FindObjectOfType<DialogueSystem>();
		}
		if (instance == null) {
			return;
		}
		if (clearQueue) {
			// Iterates over a copy because the list is changed inside the loop.
			foreach (DialogueRequest request in instance.queued.ToArray()) {
				if (includeTape || !request.tape) {
					instance.queued.Remove(request);
					// A queued request has no source yet, so End only marks it finished and calls
					// onEnd.
					instance.End(request);
				}
			}
		}
		if (stopPlaying) {
			foreach (DialogueRequest request in instance.currentlyPlaying.ToArray()) {
				if (includeTape || !request.tape) {
					instance.End(request);
				}
			}
		}
	}

	void Awake() {
		if (instance == null) {
			instance = this;
		}
	}

	void Update() {
		float busVolume = AudioManager.Instance.GetVolume(AudioManager.VolumeType.DialogueVolume);
		foreach (DialogueRequest request in currentlyPlaying.ToArray()) {
			if (request.source == null) { //Its speaker was destroyed
				End(request);
				continue;
			}
			if (request.location != null) {
				request.source.transform.position = request.location.transform.position;
			}
			request.source.volume = request.volume * busVolume;
			// A source paused by AudioListener.pause also reports not playing, so without the
			// pause check every line would end when the menu opens.
			if (!request.source.isPlaying && !AudioListener.pause) { //The clip has ended
				End(request);
			}
		}
		// At most one queued line starts per frame.
		if (currentlyPlaying.Count == 0 && queued.Count > 0) {
			DialogueRequest next = queued[0];
			queued.RemoveAt(0);
			Play(next);
		}
	}

	private void Play(DialogueRequest request) {
		GameObject speaker = new GameObject("Dialogue " + request.clip.name);
		speaker.transform.parent = transform;
		speaker.transform.position = request.location != null ? request.location.transform.position : transform.position;

		request.source = speaker.AddComponent<AudioSource>();
		request.source.playOnAwake = false;
		request.source.clip = request.clip;
		request.source.spatialBlend = request.tape ? 0.0f : 1.0f; //Tape narration is not at a place
		request.source.volume = request.volume * AudioManager.Instance.GetVolume(AudioManager.VolumeType.DialogueVolume);
		request.source.Play();
		currentlyPlaying.Add(request);
	}

	private void End(DialogueRequest request) {
		// Removing the request before onEnd runs means a callback that plays the next line sees it
		// already gone and does not queue behind it.
		currentlyPlaying.Remove(request);
		if (request.source != null) {
			request.source.Stop();
			Destroy(request.source.gameObject);
		}
		request.finished = true;
		if (request.onEnd != null) {
			request.onEnd();
		}
	}
}
