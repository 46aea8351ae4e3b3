/*
 * Awake registers two textured overlays in the shared OverlayImages list. EndGame then runs a
 * timed sequence. It fades whatever overlay sits at index 0 of that list, then the first
 * registered texture 14 s later, then the second one 7 s after that. The coroutine then keeps
 * yielding every frame without end.
 */
using UnityEngine;
using System.Collections;

public class GDCEndGame : MonoBehaviour {

    private OverlayImages.Overlay TTWOverlay;
    public Texture2D TTWTex;
    private OverlayImages.Overlay TBCOverlay;
    public Texture2D TBCTex;


    public void Awake() {
      TTWOverlay = new OverlayImages.Overlay();
      TTWOverlay.tex = TTWTex;
      OverlayImages.Instance.allOverlays.Add(TTWOverlay);

      TBCOverlay = new OverlayImages.Overlay();
      TBCOverlay.tex = TBCTex;
      OverlayImages.Instance.allOverlays.Add(TBCOverlay);
    }

	public void EndGame(){
      StartCoroutine(EndGameCoroutine());
    }

    public IEnumerator EndGameCoroutine() {
      // Index 0 is the first overlay in the shared list. That list can also hold overlays added by
      // other scripts, not only the two added here.
      OverlayImages.Instance.allOverlays[0].Fade(1f, 1f);
      yield return new WaitForSeconds(14f);
      TTWOverlay.Fade(1f, 1f);
      yield return new WaitForSeconds(7f);
      TBCOverlay.Fade(1f, 2f);
      while(true) {
          if(Input.anyKeyDown) {
          }
        yield return null;
      }
        
    }
}
