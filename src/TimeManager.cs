using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Used to control the point in time all of the game is processing.
/// </summary>
public static class TimeManager
{
	public class TimeRequestHandle
	{
		public float scale;
		
		/// <summary>
		/// The context object is the one that requested the time and will stop this context once it
		/// is destroyed.
		/// </summary>
		internal Object context;
		
		public TimeRequestHandle() {}
		
		public TimeRequestHandle(float inScale, Object inContext)
		{
			scale = inScale;
			context = inContext;
		}
	}
	
	/// <summary>
	/// Every active request is kept, and the lowest scale wins. Ending one request can therefore
	/// raise the game speed back up.
	/// </summary>
	static List<TimeRequestHandle> requestList = new List<TimeRequestHandle>(2);
	
	static bool paused = false;
	static float globalTimeScale = 1.0f;
	
	#region Properties
	
	/// <summary>
	/// Gets or sets a value indicating whether <see cref="TimeManager"/> is paused.
	/// </summary>
	/// <value>
	/// Setting this value to yes, will pause the whole game until it is set to no
	/// </value>
	public static bool Paused
	{
		get { return paused; }
		// Unpausing rebuilds Time.timeScale from the live requests instead of restoring a saved
		// value.
		set
		{
			// Nothing to do if it is already set
			if (value == paused)
				return;
			
			paused = value;	

			// If pausing, snap the game to 0
			if (paused)
				Time.timeScale = 0.0f;
			else
				// Otherwise we evaluate the requests, which will set the game in whatever state it was before it was paused
				EvaluateRequests();
		}
	}

	/// <summary>
	/// Gets or sets a value that is a scale in which the whole game will be played, similar to Time.timeScale
	/// but one only internal to the game and without snapping.
	/// </summary>
	/// <value>
	/// The global scale of the game.
	/// </value>
	public static float GlobalTimeScale
	{
		get { return globalTimeScale; }
		set
		{
			globalTimeScale = value;
			// Evaluate the requests, so that the final time scale is re-evaluated with the new global scale
			EvaluateRequests();
		}
	}
	
	#endregion
	
	/// <summary>
	/// Will submit a request for a specific time scale. All the requests later will be logged into a list and are not overwritten unless
	/// somebody submits a lower scale. In this case, that will become the current time scale, but all the requests are maintained and the
	/// time scale will be changed on the fly.
	/// </summary>
	/// <returns>
	/// The time scale, which is an empty instance of the time request handle if there is a reason to believe that this request is unnecessary.
	/// This includes (but is not limited to) submitting a time scale whilst game is paused, any reference to the context is null, or the scale
	/// is lower than the global scale.
	/// </returns>
	/// <param name='timeScale'>
	/// Time scale to be requested.
	/// </param>
	/// <param name='context'>
	/// Context object for which this time handle will be associated first. If this context is destroyed, internally the ending plumbing will happen.
	/// Typically, this context is a class (eg. a class that knows the request needs to return to normal, but not how many other requests might come along).
	/// </param>
	public static TimeRequestHandle RequestTimeScale(float timeScale, Object context)
	{
		// The context is required, otherwise there is no way for this time request to be canceled
		if (context == null)
		{
			// This handle has no context and sits in no list, so ending it later does nothing.
			return new TimeRequestHandle();
		}
		
		// Create the request
		TimeRequestHandle trh = new TimeRequestHandle(timeScale, context);
		requestList.Add(trh);
		
		// Evaluate the request to see if anything is necessary
		EvaluateRequests();
		
		return trh;
	}
	
	/// <summary>
	/// Ends the time request. It is replacing the OnRequestEnded() that would typically go on the class itself. It adds some extra layers of protection.
	/// </summary>
	/// <param name='trh'>
	/// Timeout requset handle to destroy.
	/// </param>
	public static void EndTimeRequest(TimeRequestHandle trh)
	{
		// Only a handle with no context is skipped; a destroyed context still ends its request
		if ((object)trh.context == null)
		{
			return;
		}
		
		// If the request count is 0,  then there's a good chance we're extending past the bounds of this class (it is statically kept around)
		// and so we might be cleaning up stray requests
		if (requestList.Contains(trh))
		{
			requestList.Remove(trh);
			trh.context = null;
			
			// Rebalance the requests in case this was the last one
			EvaluateRequests();
		}
	}
	
	/// <summary>
	/// Used to reassess the group of time requests and set the time scale according to what makes sense
	/// </summary>
	public static void ForceEvaluateRequests()
	{
		EvaluateRequests();
	}

	/// <summary>
	/// This will find the request with the lowest time scale and use that as the effective time scale for the game.
	/// </summary>
	static private void EvaluateRequests()
	{
		// MaxValue is only a sentinel for an empty list. A request that really uses MaxValue would
		// be read as "no requests" and turned into 1.
		float decidedTimeScale = float.MaxValue;
		
		// Cycle through the requests to see if there are requests to keep frame times controlled
		foreach (TimeRequestHandle request in requestList)
		{
			// Take the lowest time scale
			if (request.scale < decidedTimeScale)
			{
				decidedTimeScale = request.scale;
			}
		}
		
		// If the time scale was not chosen with a single request, set the decidedTimeScale it to be
		// the standard "1" (this is important because a multiplier is populated next)
		if (decidedTimeScale == float.MaxValue)
		{
			decidedTimeScale = 1.0f;
		}
		
		// Set the time scale to the scale * the game's global scale (this is purely cosmetic)
		Time.timeScale = (paused ? 0.0f : decidedTimeScale * globalTimeScale);
	}		
}
