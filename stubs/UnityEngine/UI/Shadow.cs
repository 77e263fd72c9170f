// Stand-in for UnityEngine.UI.BaseMeshEffect, Shadow and Outline: effects on a graphic's text. Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    public class Shadow : BaseMeshEffect
    {
        private Vector2 m_EffectDistance = new Vector2(1f, -1f);

        public Vector2 effectDistance
        {
            get { return m_EffectDistance; }
            set { m_EffectDistance = value; }
        }
    }

    public class Outline : Shadow
    {
    }
}
