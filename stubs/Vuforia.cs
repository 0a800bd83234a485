// Stand-in for the Vuforia image tracker, which can't run here: the start reports what the camera sees.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	public interface ITrackableEventHandler
	{
		void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
	}

	public class TrackableBehaviour : MonoBehaviour
	{
		public enum Status
		{
			NOT_FOUND,
			DETECTED,
			TRACKED,
			EXTENDED_TRACKED
		}

		private readonly List<ITrackableEventHandler> m_handlers = new List<ITrackableEventHandler>();

		// The name of the picture in the target database.
		public string TrackableName { get; set; }
		public Status CurrentStatus { get; private set; }

		public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
		{
			m_handlers.Add(handler);
		}

		// The tracker's report; a target whose recognition is off reports nothing.
		public void Report(Status status)
		{
			if (!isActiveAndEnabled)
			{
				return;
			}
			Status previous = CurrentStatus;
			CurrentStatus = status;
			foreach (ITrackableEventHandler handler in m_handlers)
			{
				handler.OnTrackableStateChanged(previous, status);
			}
		}
	}

	public class ImageTargetBehaviour : TrackableBehaviour
	{
	}
}
