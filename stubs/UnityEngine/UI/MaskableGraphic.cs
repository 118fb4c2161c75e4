// Stand-in for Unity UI's MaskableGraphic (UnityEngine.UI): a Graphic whose material a mask may modify; no masks apply here.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
        /// <summary>
        /// Always unmodified here. Unity's version applies the mask's stencil.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material baseMaterial)
        {
            return baseMaterial;
        }
    }
}
