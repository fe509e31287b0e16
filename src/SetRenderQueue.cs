/*
 * On Awake gives the i-th material of this renderer the queue m_queues[i], stopping at the shorter
 * array, so the default {3000} changes only the first material.
 */
using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
	[SerializeField]
	protected int[] m_queues = new int[]{3000};

	protected void Awake()
	{
		Material[] materials = renderer.materials;
		for(int i = 0; i < materials.Length && i < m_queues.Length; ++i)
			materials[i].renderQueue = m_queues[i];
	}
}
