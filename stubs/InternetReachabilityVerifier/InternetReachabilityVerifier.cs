// Stand-in for the Internet Reachability Verifier component (global namespace), not the real library: it reports the net verified a frame after it starts.
using System.Collections;
using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour
{
	public enum Status
	{
		PendingVerification,
		NetVerified
	}

	public delegate void StatusChangedDelegate(Status newStatus);

	public StatusChangedDelegate statusChangedDelegate;

	public Status status { get; private set; }

	void Start()
	{
		EngineLoop.Later(1, () =>
		{
			if (this == null)
			{
				return;
			}
			status = Status.NetVerified;
			statusChangedDelegate?.Invoke(status);
		});
	}

	public IEnumerator waitForNetVerifiedStatus()
	{
		while (status != Status.NetVerified)
		{
			yield return null;
		}
	}
}
