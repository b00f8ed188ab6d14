// Stands in for the ad service: no ad can be shown here, so every rewarded ad answers Skipped and
// grants nothing.
using System;
using UnityEngine;

public class AdManager : MonoBehaviour
{
	public enum Result { Finished, Skipped, Failed }

	public void ShowRewardedAd(Action<Result> callback)
	{
		callback(Result.Skipped);
	}
}
