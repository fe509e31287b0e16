using System;
using UnityEngine;

namespace J
{
	/// <summary>
	/// Workshop camera. Dragging (mouse or first touch) or the Horizontal/Vertical axes pan it in
	/// x/y between minPos and maxPos; released, it settles on the nearest grid cell. Every frame
	/// it reports onItemSelected(distance from that cell / gridSize.y, cell index counted down
	/// from maxPos), so index.y is the ship index when ships sit gridSize.y apart below maxPos.
	/// </summary>
	public class RtsCam : MonoBehaviour
	{
		public Vector2 minPos;
		Vector2 maxPos = new Vector2(0, 10);
		Vector2 gridSize = new Vector2(10, 10);
		const float dragSpeed = 0.05f;
		const float axisSpeed = 20f;
		const float snapSpeed = 5f;
		public Action<float, Vector2> onItemSelected;

		bool isDragging;
		Vector3 lastMousePos;

		void Update()
		{
			if (Input.GetMouseButtonDown(0) && !UICamera.isOverUI)
			{
				isDragging = true;
				lastMousePos = Input.mousePosition;
			}
			if (Input.GetMouseButtonUp(0)) isDragging = false;

			Vector2 pos = new Vector2(transform.position.x, transform.position.y);
			Vector2 delta = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")) * axisSpeed * Time.deltaTime;
			if (isDragging)
			{
				Vector3 d = Input.mousePosition - lastMousePos;
				delta -= new Vector2(d.x, d.y) * dragSpeed;
				lastMousePos = Input.mousePosition;
			}
			if (isDragging || delta.sqrMagnitude > 0) pos += delta;
			else pos = Vector2.Lerp(pos, Target(Index(pos)), Time.deltaTime * snapSpeed);
			pos = new Vector2(Mathf.Clamp(pos.x, minPos.x, maxPos.x), Mathf.Clamp(pos.y, minPos.y, maxPos.y));
			transform.position = new Vector3(pos.x, pos.y, transform.position.z);

			Vector2 index = Index(pos);
			if (onItemSelected != null) onItemSelected(Vector2.Distance(pos, Target(index)) / gridSize.y, index);
		}

		Vector2 Index(Vector2 pos)
		{
			return new Vector2(Mathf.Round((maxPos.x - pos.x) / gridSize.x), Mathf.Round((maxPos.y - pos.y) / gridSize.y));
		}

		Vector2 Target(Vector2 index)
		{
			return maxPos - Vector2.Scale(index, gridSize);
		}
	}
}
