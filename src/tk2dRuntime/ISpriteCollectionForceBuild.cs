using UnityEngine;

namespace tk2dRuntime
{
    /// <summary>
    /// <para><c>ISpriteCollectionForceBuild</c> is an interface applied defined internally</para>
    /// <para>It's used by the <c>tk2dSpriteCollectionIndicator</c> object to detect when projects are updated.</para>
    /// <para>Interface behabiour is undefined for objects outside the 2D Toolkit package.</para>
    /// </summary>
    public interface ISpriteCollectionForceBuild
    {
        /// <summary>
        /// Used by the Indicator to check whether the specified sprite collection 
        /// is used by the object to which it is attached.
        /// </summary>
        /// <param name="spriteCollection">The <c>tk2dSpriteCollectionData</c> to check</param>
        /// <returns>True if the sprite collection is in use.  False if it's not in use.</returns>
        bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);

        /// <summary>
        /// Used by the Indicator to notify the object that the <c>tk2dSpriteCollectionData</c>
        /// resource it uses has been updated.
        /// </summary>
        void ForceBuild();
    }
}
