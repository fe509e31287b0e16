/*
 * Plain holder of two look settings, each defaulting to 0.5.
 */
using UnityEngine;
using FullInspector;

namespace Cynotia {
	public class Option{
		public float lookSpeed = 0.5f;
		public float lookSmooth = 0.5f;
	}
}
