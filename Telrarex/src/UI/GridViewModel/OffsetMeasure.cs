namespace Telrarex.UI.GridViewModel
{
	public enum OffsetMeasure
	{
		/// <summary>
		/// Length is a plain length offset and Angle is an angular one; their values are 0 and 1
		/// in declaration order.
		/// </summary>
		Length,
		Angle
	}
}
