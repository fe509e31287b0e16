// Stand-in for the TronTrail effect script: plain stand-in, keeps its alpha; draws nothing.
using UnityEngine;

public class TronTrail : MonoBehaviour
{
	public float alpha = 1;
}
