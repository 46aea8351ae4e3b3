using UnityEngine;

public class SceneOrganizer : MonoBehaviour {

	public string Name;
    public GameObject Parent;

    /// <summary>
    /// Moves every object whose name contains name under parent, making a new parent when none is
    /// given. With checkParent false, objects that are already children are moved as well.
    /// </summary>
    public void SortByString(string name, GameObject parent, bool checkParent = true)
    {
        if(parent == null)
            parent = new GameObject("Parent for: " + name);

        GameObject[] goList = FindObjectsOfType<GameObject>(); 

			foreach (GameObject go in goList){
                //Checking to see if it has a parent already. If it does, it won't be organized anymore.
                if (checkParent && go.transform.parent != null)
                    continue;

				if(go.name.Contains(name) && go != parent){
                    go.transform.parent = parent.transform;
				}	
			}		
    }
}
