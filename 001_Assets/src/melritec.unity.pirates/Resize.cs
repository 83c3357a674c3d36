/*
 * Letterboxes or pillarboxes the camera once at start so its viewport keeps targetaspect.
 */
using UnityEngine;

namespace melritec.unity.pirates {
  public class Resize : MonoBehaviour {
      public Camera cam;
      public float targetaspect = 1.3333334f;
      void Start() {
          // On a 16:9 screen with a 4:3 target, 1.778 / 1.333 = 1.333, so the pillarbox branch
          // sets width 0.75 and x 0.125. A ratio below 1 shrinks the height and centers it
          // vertically instead.
          var windowaspect = (float)cam.aspect / targetaspect;
          
          if (windowaspect < 1f) {
              var viewportRect = cam.rect;
              
              viewportRect.width = 1;
              
              viewportRect.height = windowaspect;
              viewportRect.x = 0;
              
              viewportRect.y = (1f - windowaspect) / 2f;
              cam.rect = viewportRect;
          }
          else { // add pillarbox
              var scalewidth = 1f / windowaspect;
              var viewportRect = cam.rect;

              viewportRect.width = scalewidth;
              viewportRect.height = 1;
              viewportRect.x = (1f - scalewidth) / 2;
              viewportRect.y = 0;
              cam.rect = viewportRect;
          }
      }
  }
}
