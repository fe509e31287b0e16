namespace J
{
	/// <summary>
	/// A range picked from with Random.Range (AudioControl's volume and pitch).
	/// </summary>
	[System.Serializable]
	public class MinMax
	{
		public float min, max;
	}
}
