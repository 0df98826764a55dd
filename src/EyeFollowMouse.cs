/*
 * While the left mouse button is held, eases an object toward the mouse; once released, eases it
 * back to where it started. It stays inside a box of ±radiusX, ±radiusY around its starting local
 * position.
 */
using UnityEngine;

public class EyeFollowMouse : MonoBehaviour {
    private Vector3 m_Pos;
    private float m_MinX;
    private float m_MinY;
    private float m_MaxX;
    private float m_MaxY;
    public float radiusX = 1f;
    public float radiusY = 1f;
    public float followDamp = 2;
    public float backDamp = 10f;

    private void Start() {
        m_Pos = transform.localPosition;
        m_MaxX = m_Pos.x + radiusX;
        m_MaxY = m_Pos.y + radiusY;
        m_MinX = m_Pos.x - radiusX;
        m_MinY = m_Pos.y - radiusY;
    }
    private void Update() {
        if (Input.GetMouseButton(0)){
            // Requires a camera tagged MainCamera; the direction is normalized, so the target lies
            // one unit away before clamping.
            Vector3 direction = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
            direction = direction.normalized;
            Vector3 targetPos = transform.localPosition + direction;
            targetPos.x = Mathf.Clamp(targetPos.x, m_MinX, m_MaxX);
            targetPos.y = Mathf.Clamp(targetPos.y, m_MinY, m_MaxY);
            targetPos.z = transform.localPosition.z;

            // Lerp covers followDamp * deltaTime of the gap per frame, e.g. 2 × 0.016 ≈ 3%.
            transform.localPosition = Vector3.Lerp(transform.localPosition, targetPos, followDamp * Time.deltaTime);
        } else {
            transform.localPosition = Vector3.Lerp(transform.localPosition, m_Pos, backDamp * Time.deltaTime);
        }
    }
}
