// Stand-in for Vuforia (an AR camera and tracker, a device; not rebuilt): the host reports marker status and
// cloud results through the public methods below. Only the members the game calls.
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
		public enum Status { NOT_FOUND, DETECTED, TRACKED, EXTENDED_TRACKED }

		Status mStatus = Status.NOT_FOUND;
		readonly List<ITrackableEventHandler> mHandlers = new List<ITrackableEventHandler>();

		public Status CurrentStatus { get { return mStatus; } }

		public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
		{
			mHandlers.Add(handler);
		}

		/// <summary>Host hook (`track NAME STATUS`): the tracker's new status for this marker, told to every handler.</summary>
		public void SetStatus(Status newStatus)
		{
			Status previous = mStatus;
			mStatus = newStatus;
			foreach (ITrackableEventHandler handler in mHandlers.ToArray())
				handler.OnTrackableStateChanged(previous, newStatus);
		}
	}

	public class CameraDevice
	{
		public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO }

		public static CameraDevice Instance { get; } = new CameraDevice();

		/// <summary>The last mode set (for tests).</summary>
		public FocusMode CurrentFocusMode { get; set; }

		public bool SetFocusMode(FocusMode mode)
		{
			CurrentFocusMode = mode;
			return true;
		}
	}

	public abstract class TargetFinder
	{
		public enum InitState { }
		public enum UpdateState { }

		public struct TargetSearchResult
		{
			public string MetaData;
		}
	}

	public interface ICloudRecoEventHandler
	{
		void OnInitialized();
		void OnStateChanged(bool scanning);
		void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult);
	}

	public class CloudRecoBehaviour : MonoBehaviour
	{
		bool mEnabled = true;
		readonly List<ICloudRecoEventHandler> mHandlers = new List<ICloudRecoEventHandler>();

		public bool CloudRecoEnabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				foreach (ICloudRecoEventHandler handler in mHandlers.ToArray())
					handler.OnStateChanged(value);
			}
		}

		public void RegisterEventHandler(ICloudRecoEventHandler handler)
		{
			mHandlers.Add(handler);
			handler.OnInitialized();
			handler.OnStateChanged(mEnabled);
		}

		/// <summary>Host/example hook: the cloud found a target; handed to every handler while scanning.</summary>
		public void OnNewSearchResult(TargetFinder.TargetSearchResult result)
		{
			if (!mEnabled) return;
			foreach (ICloudRecoEventHandler handler in mHandlers.ToArray())
				handler.OnNewSearchResult(result);
		}
	}
}
