/*
 * Debug overlay that writes each parameter of the attached Animator, with its current value, as a
 * row of bold white text.
 */
using UnityEngine;

public class DrawAnimatorParameters : MonoBehaviour {
    private Animator animator;
    private GUIStyle style;

	// Use this for initialization
	void Start () {
        // Requires an Animator on the same object.
        animator = GetComponent<Animator>();
        style = new GUIStyle();
        style.fontSize = 20;
        style.fontStyle = FontStyle.Bold;
        style.normal.textColor = Color.white;
    }

    private void OnGUI()
    {
        // Parameters are read anew each OnGUI call, so the rows follow the controller's current
        // parameter list.
        AnimatorControllerParameter[] parameters = animator.parameters;
        for (int i = 0; i < parameters.Length; i++)
        {
            AnimatorControllerParameter parameter = parameters[i];
            // Rows are 20 pixels apart, starting at y 0 for the first parameter.
            Rect rect = new Rect(10, 20 * i, 50, 500);
           

            string value = string.Empty;
            // Only bool, float and int values are read; trigger parameters show an empty value.
            if (parameter.type == AnimatorControllerParameterType.Bool)
                value = animator.GetBool(parameter.name).ToString();
            else if (parameter.type == AnimatorControllerParameterType.Float)
                value = animator.GetFloat(parameter.name).ToString("0.00");
            else if (parameter.type == AnimatorControllerParameterType.Int)
                value = animator.GetInteger(parameter.name).ToString();

            GUI.Label(rect, parameter.name + ": " + value, style);
        }
    }
}
