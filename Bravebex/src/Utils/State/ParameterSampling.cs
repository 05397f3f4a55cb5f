/*
 * Counts events per string key since the key's last Reset, and reports the average unscaled
 * seconds per event.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Utils.State
{
	public class ParameterSampling
	{
		class keyTime
		{
			public int count;
			public float timeStart;
			public float timeEnd;
		}


		public void Increase(string key)
		{
			// Unknown keys are ignored, so counting starts only after Reset has created the entry.
			if(paramtersMap.ContainsKey(key) )
			{
				paramtersMap[key].count++;
			}
		}


		public void Reset(string key)
		{
			if(!paramtersMap.ContainsKey(key) )
			{
				paramtersMap[key] = new keyTime();
			}

			paramtersMap[key].count = 0;
			paramtersMap[key].timeStart = Time.unscaledTime;
		}


		public float Query(string key)
		{
			float avg = 1.0f;
			if(paramtersMap.ContainsKey(key) )
			{
				keyTime ktBase = paramtersMap[key];
				float time = Time.unscaledTime - ktBase.timeStart;
				// Returns 1.0 for an unknown key, under 0.1 s elapsed or no events. Example: 2 s
				// with 4 events gives 0.5.
				if(time > 0.1f && ktBase.count > 0)
				{
					return time / ktBase.count;
				}
			}

			return avg;
		}

		Dictionary<string, keyTime> paramtersMap = new Dictionary<string, keyTime>();



		public void Accumulate(string key, float timeDelta, float autoResetTime)
		{
			// One accumulator is shared by all keys, so calling this with different keys mixes
			// their timers.
			timeAccumulate += timeDelta;
			if(timeAccumulate > autoResetTime)
			{
				Reset(key);
				timeAccumulate = 0.0f;
			}
		}

		float timeAccumulate = 0.0f;
	}
}
