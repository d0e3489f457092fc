using System;

namespace Moon
{
	public static class FrameEvent
	{
		/// <summary>
		/// Raised once a frame, after every update phase, when the frame's requests are settled.
		/// </summary>
		public static event Action CallAtOrBeforeFreeze;

		public static void RaiseCallAtOrBeforeFreeze()
		{
			CallAtOrBeforeFreeze?.Invoke();
		}
	}
}
