using UnityEngine;

/// <summary>
/// An enemy on the course; it bites the runner that touches it.
/// </summary>
public class Worm : MonoBehaviour
{
    [SerializeField]
    private tk2dSpriteAnimator m_Animator;

    public void Attack()
    {
        m_Animator.Play("Attack");
    }
}
