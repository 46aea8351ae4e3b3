using UnityEngine;

using UnityEngine.UI;

public class SliderForScrollbar : MonoBehaviour {

	public Slider slider;
	public ScrollRect scrollRect;
	
	// Set the vertical position of the scrollbar to the slider value
	public void ChangeScrollPos()
	{
		// Slider 0 shows the top of the content and 1 the bottom.
		scrollRect.verticalNormalizedPosition = 1 - slider.value;
	}

	void Reset() {
		if(slider != null)
			slider.value = 0;
	}
}
