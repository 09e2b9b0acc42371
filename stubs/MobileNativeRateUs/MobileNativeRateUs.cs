// Stand-in for the mobile native rate-us dialog (global namespace), not the real library: no dialog is shown; it answers Result a frame after Start.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum MNDialogResult
{
	RATED,
	REMIND,
	DECLINED
}

public class MobileNativeRateUs
{
	public static MNDialogResult Result = MNDialogResult.DECLINED;
	public static readonly List<MobileNativeRateUs> Started = new List<MobileNativeRateUs>();
	public readonly string title;
	public readonly string message;
	public Action<MNDialogResult> OnComplete;

	static MobileNativeRateUs()
	{
		EngineLoop.OnReset += () =>
		{
			Result = MNDialogResult.DECLINED;
			Started.Clear();
		};
	}

	public MobileNativeRateUs(string title, string message)
	{
		this.title = title;
		this.message = message;
	}

	public void SetAppleId(string appleId)
	{
	}

	public void SetAndroidAppUrl(string androidAppUrl)
	{
	}

	public void Start()
	{
		Started.Add(this);
		var result = Result;
		EngineLoop.Later(1, () => OnComplete?.Invoke(result));
	}
}
