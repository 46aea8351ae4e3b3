using System.Collections.Generic;

//Named integer values shared by events, checkpoints and AI. A name that was never set reads as 0.
public class GlobalVariables {
	private static GlobalVariables instance = new GlobalVariables();
	public static GlobalVariables Instance { get {return instance;} }

	private Dictionary<string, int> values = new Dictionary<string, int>();

	//Back to the starting values (all 0), done when a level starts
	public static void Reset() {
		instance = new GlobalVariables();
	}

	public int GetValue(string name) {
		int value;
		if (name != null && values.TryGetValue(name, out value)) {
			return value;
		}
		return 0;
	}

	public void SetValue(string name, int value) {
		if (name != null) {
			values[name] = value;
		}
	}
}
