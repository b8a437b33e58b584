/*
 * Each frame, resets local z to its Awake value while leaving local x and y untouched.
 */
using UnityEngine;

public class AntiAnchor : MonoBehaviour
{
    private float m_PosZ;

    void Awake()
    {
        m_PosZ = transform.localPosition.z;
    }
    void Update()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, m_PosZ);
    }
}
