using System;
using System.Collections;
using UnityEngine;

namespace Dallefen
{
	/// <summary>
	/// Script needed for NetworkTools to work.
	/// Needs an instance of itself in a first scene.
	/// </summary>

	public class NetworkTools : MonoBehaviour
	{
		public static NetworkTools i;

		public string URL = @"http://time.example/mahjong/time.php";

		public bool INTERNET;

		//celociselna reprezentacia casu v tikoch milisekund

		public long networkTime = 0;
		public string networkTimeParsed = "";

		/// <summary>
		/// Action called when the network becomes reachable.
		/// </summary>

		public Action onInternetEnabled;

		/// <summary>
		/// Action called when the network becomes unreachable.
		/// </summary>

		public Action onInternetDisabled;
		
		/// <summary>
		/// Action called when network time is received.
		/// </summary>

		public Action onTimeReceived;


		static bool PAUSE = false;

		//pocet opakovani v pripade zlyhania (null)

		static int failCount = 0;


		WaitForEndOfFrame endFrameWaiter;


		void Awake ()
		{
			// Only the first instance survives. Later copies destroy themselves, and the kept one
			// persists across scene loads.
			if (i) {
				DestroyImmediate (gameObject);
			} else {
				i = this;
				DontDestroyOnLoad (gameObject);
			}

			// A single cached waiter is reused by every end-of-frame yield instead of allocating
			// one per wait.
			endFrameWaiter = new WaitForEndOfFrame ();
		}

		/// <summary>
		/// Starts both network state and time tracking.
		/// </summary>

		public void StartNetworkAndTimeCheck ()
		{
			RestartNetworkTimeCheck ();
			StartCoroutine (NetworkCheck ());
		}
		
		/// <summary>
		/// Requests time from the server.
		/// </summary>

		public void RestartNetworkTimeCheck ()
		{
			// Stopping the old loop first means only one time-polling loop runs at once.
			if (networkTimeCoroutine != null)
				StopCoroutine (networkTimeCoroutine);

			networkTimeCoroutine = StartCoroutine (NetworkTimeReceiver ());
		}

		/// <summary>
		/// Checks network reachability and informs when it changes.
		/// </summary>

		IEnumerator NetworkCheck ()
		{
			while (true) {
				// While paused, reachability is not sampled. PAUSE is static, so it is shared by
				// every instance.
				while (PAUSE) {
					yield return endFrameWaiter;
				}

				if (INTERNET) {
					if (Application.internetReachability == NetworkReachability.NotReachable) {
						failCount++;
						if (failCount >= 1) {
							INTERNET = false;
							if (onInternetDisabled != null)
								onInternetDisabled ();
						}

						yield return endFrameWaiter;
					}
				} 

				// This runs in the same pass as the branch above. A flag cleared there stays false
				// because reachability is still NotReachable.
				if (!INTERNET) {
					if (Application.internetReachability != NetworkReachability.NotReachable) {
						INTERNET = true;
						failCount = 0;
						
						if (onInternetEnabled != null)
							onInternetEnabled ();

						yield return endFrameWaiter;
					}
				}

				// Reachability is sampled about four times a second.
				yield return new WaitForSeconds (0.25f);
			}
		}

		/// <summary>
		/// Lifetime coroutine uses opened net connection for requesting time from the server.
		/// Novel requests are made in a waiting time.
		/// </summary>

		Coroutine networkTimeCoroutine = null;

		IEnumerator NetworkTimeReceiver ()
		{
			while (true) {
				// Each request finishes before the 5 s wait starts, so requests never overlap. The
				// period is the request time plus 5 s.
				yield return StartCoroutine (NetworkTime ());
				yield return new WaitForSeconds (5f);
			}
		}

		/// <summary>
		/// Gets the DateTime from millis.
		/// </summary>

		public static DateTime GetDateTimeFromMillis (long timeInMillis)
		{
			// Zero falls back to the device UTC clock. There are 10,000 ticks per millisecond, so
			// 1,000 ms becomes 10,000,000 ticks counted from DateTime's zero point.
			return timeInMillis == 0 ? DateTime.UtcNow : new DateTime (timeInMillis * TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
		}
		
		/// <summary>
		/// Gets the millis from DateTime.
		/// </summary>

		public static long GetMillisFromDateTime (DateTime dateTime)
		{
			// Integer division drops sub-millisecond ticks, so 15,999 ticks gives 1 ms.
			return dateTime.Ticks / TimeSpan.TicksPerMillisecond;
		}
		
		/// <summary>
		/// Requests time from url in URL constant and parse it into networkTime.
		/// </summary>

		IEnumerator NetworkTime ()
		{
			while (PAUSE) {
				yield return endFrameWaiter;
			}

			var www = new WWW (URL);
			yield return www;
			// If parsing fails, networkTime is set to 0, which GetDateTimeFromMillis maps to the
			// device clock.
			long.TryParse (www.text, out networkTime);
			www.Dispose ();

			networkTimeParsed = GetDateTimeFromMillis (networkTime).ToLongTimeString ();
			
			if (onTimeReceived != null) {
				onTimeReceived ();
				// Cleared after firing, so each subscriber runs once and must subscribe again for
				// the next reply.
				onTimeReceived = null;
			}
		}

		public void PauseNetworkTools ()
		{
			PAUSE = true;
		}

		public void ResumeNetworkTools ()
		{
			PAUSE = false;
		}
	}
}
