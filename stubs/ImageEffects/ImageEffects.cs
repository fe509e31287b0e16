// Stand-in for the standard-assets image effects (ImageEffectBase, MotionBlur, DepthOfField34): plain stand-in, keeps values; renders nothing.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
	Material m_Material;
	protected Material material => m_Material ? m_Material : (m_Material = new Material(GetType().Name));
}

public class MotionBlur : ImageEffectBase { }

public class DepthOfField34 : MonoBehaviour { }
