/*
 * Periodically broadcasts, as "time_scale_update", the ratio of the measured frame rate to a
 * target frame rate.
 */
using UnityEngine;

namespace MeshCombineStudio
{
	public class TimeScaleAdjust : MonoBehaviour
	{
		public float UpdateFrequency;
		public float TargetFPS;
		public ModifiedFPSCounter FpsCounter;

		private float lastUpdate;
		private float lastUpdateReal;

		void Start()
		{
		}

		void Update()
		{
			// While time is slowed, the interval is measured in real time, because scaled
			// Time.time advances more slowly or stops.
			if (UnityEngine.Time.timeScale < 1)
			{
				if (Time.realtimeSinceStartup > lastUpdateReal + UpdateFrequency)
				{
					lastUpdate = Time.time;
					lastUpdateReal = Time.realtimeSinceStartup;
					AdjustTimeScale(FpsCounter.currentFPS);
				}
			}
			else if (Time.time > lastUpdate + UpdateFrequency)
			{
				lastUpdate = Time.time;
				lastUpdateReal = Time.realtimeSinceStartup;
				AdjustTimeScale(FpsCounter.currentFPS);
			}
		}

		/// <summary>
		/// Example: 45 fps against a target of 60 broadcasts 0.75.
		/// </summary>
		public void AdjustTimeScale(float fps)
		{
			Messenger<float>.Broadcast("time_scale_update", fps / TargetFPS, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}
}
