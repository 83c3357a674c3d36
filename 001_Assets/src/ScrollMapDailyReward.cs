/*
 * Moves this object vertically so the player can drag a map with the mouse, then lets it glide on
 * with fading speed after release, and can also glide it toward a requested position. A press
 * counts only when a raycast from the UI camera hits a collider tagged "Map". Each frame Update
 * runs press, drag, release, momentum and smooth-focus handling in that order, and these share the
 * speed and flag fields. Every path clamps the local Y through CheckCameraOnBorder.
 * SmoothFocusOnDay only sets up the glide, Update carries it out, and when it finishes Update
 * tells DailyRewardManager that the current day was visited.
 */
using melritec.unity.pirates.island;
using melritec.unity.pirates.ui.island;
using UnityEngine;

public class ScrollMapDailyReward : MonoBehaviour
{
    Vector3 m_mouseWorld = Vector3.zero;
    float m_MouseDeltaY;
    bool m_scrollMap, m_MomentumMovement;
    float m_MomentumStartSpeed, m_CurMomentumTime, m_MapPrevYPos, m_MapScrollSpeed;
    /// <summary>
    /// Despite the names, m_TopBorder is the lower clamp bound and m_BottomBorder the upper, so
    /// local Y stays within -3280 to -10.
    /// </summary>
    float m_TopBorder = -3280;
    float m_BottomBorder = -10;

    #region Momentum
    float m_MomentumTotalTime = 0.2f;
    #endregion
    #region SmoothFoucs
    bool m_SmoothFocus;
    float m_CurTime;
    float m_TotalSmoothFocusTime = 0.5f;
    Vector3 m_SmoothFocusStartPosition = Vector3.zero;
    Vector3 m_SmoothFocusDestPosition = Vector3.zero;
    #endregion

    #region MonoBehaviour Callbacks
    // Update is called once per frame
    void Update()
    {
        if(Input.GetMouseButtonDown(0))
        {
            Ray ray = IslandUIManager.Instance.cam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit) && hit.collider.CompareTag("Map"))
            {
                // A new press on the map stops any momentum glide that is still running, so the
                // drag starts from rest.
                if (m_MomentumMovement)
                {
                    m_MomentumMovement = false;
                    m_CurMomentumTime = 0;
                }
                m_mouseWorld = IslandUIManager.Instance.cam.ScreenToWorldPoint(Input.mousePosition);
                // The offset between the map and the pointer is kept so that grabbing the map does
                // not snap it to the pointer.
                m_MouseDeltaY = base.transform.position.y - m_mouseWorld.y;
                m_scrollMap = true;
            }
        }
        if(Input.GetMouseButton(0) && m_scrollMap)
        {
            m_MapPrevYPos = base.transform.position.y;
            // The new Y uses the pointer sample from the press or the previous frame, and the
            // sample is refreshed right after for the next frame.
            base.transform.position = new Vector3(base.transform.position.x, m_mouseWorld.y + m_MouseDeltaY, base.transform.position.z);
            m_mouseWorld = IslandUIManager.Instance.cam.ScreenToWorldPoint(Input.mousePosition);
            CheckCameraOnBorder();
            // Speed is measured after clamping, so dragging against a border gives a speed of 0
            // and no momentum starts on release.
            m_MapScrollSpeed = base.transform.position.y - m_MapPrevYPos;
        }
        if(Input.GetMouseButtonUp(0))
        {
            // A release with no drag clears the speed, so a value left over from an earlier drag
            // cannot start momentum.
            if (m_scrollMap)
                m_scrollMap = false;
            else m_MapScrollSpeed = 0;

            if(m_MapScrollSpeed != 0)
            {
                m_MomentumStartSpeed = m_MapScrollSpeed;
                m_MomentumMovement = true;
            }
        }
        if(m_MomentumMovement)
        {
            CheckCameraOnBorder(); 
            // Translate moves in the object's own space by default, and this frame's move happens
            // before the speed is reduced.
            transform.Translate(new Vector3(0, m_MapScrollSpeed, 0));
            // The speed falls linearly from the release speed to 0 over 0.2 s; for example, with a
            // start of 0.4, after 0.1 s it is 0.2.
            m_MapScrollSpeed = Mathf.Lerp(m_MomentumStartSpeed, 0, m_CurMomentumTime / m_MomentumTotalTime);
            m_CurMomentumTime += Time.deltaTime;
            if( m_CurMomentumTime >= m_MomentumTotalTime ) 
            {
                CheckCameraOnBorder();
                m_MomentumMovement = false;
                m_CurMomentumTime = 0f;
            }
        }
        if(m_SmoothFocus)
        {
            m_CurTime += Time.deltaTime;
            // Vector3.Lerp caps the fraction at 1, so overshooting the time lands exactly on the
            // destination; at 0.25 s of 0.5 s the map is halfway.
            base.transform.position = Vector3.Lerp(m_SmoothFocusStartPosition, m_SmoothFocusDestPosition, m_CurTime / m_TotalSmoothFocusTime);
            CheckCameraOnBorder();
            if( m_CurTime >= m_TotalSmoothFocusTime )
            {
                CheckCameraOnBorder();
                m_SmoothFocus = false;
                m_CurTime = 0f;
                // The visited-day notice is sent only once the glide has fully finished.
                DailyRewardManager.Instance.SetCurrentDayVisited();
            }
        }
    }
    #endregion

    public void SmoothFocusOnDay(Vector3 position)
    {
        // The camera centre is taken in world space, and its Z is replaced by the target's Z so
        // the distance only measures X and Y.
        Vector3 cameraPosition = IslandUIManager.Instance.cam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0));
        cameraPosition = new Vector3(cameraPosition.x, cameraPosition.y, position.z);
        // Vector3.Distance is never negative and includes any horizontal gap, and the destination
        // lowers the map's Y by that whole amount.
        float difY = Vector3.Distance(cameraPosition, position);
        m_SmoothFocusDestPosition = new Vector3(base.transform.position.x, base.transform.position.y - difY, base.transform.position.z);
        m_SmoothFocusStartPosition = base.transform.position;
        m_SmoothFocus = true;
    }

    void CheckCameraOnBorder()
    {
        // This clamps the local Y, while the drag and focus code write the world position.
        base.transform.localPosition = new Vector3(base.transform.localPosition.x, Mathf.Clamp(base.transform.localPosition.y, m_TopBorder, m_BottomBorder), base.transform.localPosition.z);
        
    }
}
