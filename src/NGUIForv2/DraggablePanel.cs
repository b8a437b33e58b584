/*
 * Moves a target transform sideways, one to one with the mouse, while the left button is held, and
 * passes the signed horizontal drag distance to OnRelease once the button goes up.
 */
using System;
using UnityEngine;

namespace NGUIForv2
{
    /// <summary>
    /// Drags its panel group sideways with the mouse; on release it tells how far it was dragged.
    /// </summary>
    public class DraggablePanel : MonoBehaviour
    {
        public Action<float> OnRelease;
        public bool ScroolLock;

        [SerializeField]
        private Transform m_Target;

        private bool m_Dragging;
        private float m_StartMouseX;
        private float m_StartTargetX;

        private void Update()
        {
            // While locked, a drag in progress is dropped without OnRelease being called.
            if (ScroolLock)
            {
                m_Dragging = false;
                return;
            }
            float mouseX = Input.mousePosition.x;
            if (Input.GetMouseButtonDown(0))
            {
                m_Dragging = true;
                m_StartMouseX = mouseX;
                m_StartTargetX = m_Target.localPosition.x;
            }
            else if (m_Dragging && Input.GetMouseButton(0))
            {
                Vector3 pos = m_Target.localPosition;
                // Offset comes from the press point, not the last frame: pressing at x=100 with
                // the target at 20, then moving to x=130, puts the target at 50.
                pos.x = m_StartTargetX + mouseX - m_StartMouseX;
                m_Target.localPosition = pos;
            }
            else if (m_Dragging)
            {
                // The button went up: the listener gets a distance that is negative for a leftward
                // drag.
                m_Dragging = false;
                if (OnRelease != null) { OnRelease(mouseX - m_StartMouseX); }
            }
        }
    }
}
