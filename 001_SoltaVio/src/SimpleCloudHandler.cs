/*
 * Drives Vuforia cloud recognition from the CloudRecoBehaviour on the same GameObject and
 * registers itself for its events. The first search result's metadata is stored and recognition is
 * switched off. OnGUI shows the scanning state and the metadata, and offers a restart button that
 * turns recognition back on.
 */
using UnityEngine;
using Vuforia;

public class SimpleCloudHandler : MonoBehaviour, ICloudRecoEventHandler
{
	CloudRecoBehaviour mCloudRecoBehaviour;
	bool mIsScanning = false;
	string mTargetMetadata = "";

	void Start()
	{
		
		mCloudRecoBehaviour = GetComponent<CloudRecoBehaviour>();
		
		// If the component is missing, no events arrive.
		if (mCloudRecoBehaviour)
		{
			mCloudRecoBehaviour.RegisterEventHandler(this);
		}
	}

	public void OnInitialized() {
		Debug.Log("Cloud Reco initialized");
	}

	public void OnInitError(TargetFinder.InitState initError) {
		Debug.Log("Cloud Reco init error " + initError.ToString());
	}

	public void OnUpdateError(TargetFinder.UpdateState updateError) {
		Debug.Log("Cloud Reco update error " + updateError.ToString());
	}

	public void OnStateChanged(bool scanning) {
		mIsScanning = scanning;
		if (scanning)
		{
			
		}
	}

	public void OnNewSearchResult(TargetFinder.TargetSearchResult targetSearchResult) {
		mTargetMetadata = targetSearchResult.MetaData;
		// Turning recognition off keeps the shown metadata fixed until Restart Scanning is
		// pressed.
		mCloudRecoBehaviour.CloudRecoEnabled = false;
	}

	void OnGUI() {
		GUI.Box(new Rect(100, 100, 200, 50), mIsScanning ? "Scanning" : "Not scanning");
		GUI.Box(new Rect(100, 200, 200, 50), "Metadata: " + mTargetMetadata);
		// mIsScanning comes only from OnStateChanged, so the restart button follows Vuforia's
		// reported state.
		if (!mIsScanning)
		{
			if (GUI.Button(new Rect(100, 300, 200, 50), "Restart Scanning"))
			{
				mCloudRecoBehaviour.CloudRecoEnabled = true;
			}
		}
	}

}
