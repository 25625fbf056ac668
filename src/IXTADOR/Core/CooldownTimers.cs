using UnityEngine;
using System.Collections.Generic;

using IXTADOR.Core.Data;

namespace IXTADOR.Core
{
	/// <summary>
	/// Counts int vars of the timers table down as milliseconds left, stopping at zero.
	/// </summary>
	public class CooldownTimers : MonoBehaviour
	{
		public DataTable timers;

		void Update()
		{
			if( timers != null )
			{
				Dictionary<string, DataVar<int>> intVars = timers.GetInts();
				
				foreach( DataVar<int> val in intVars.Values )
				{
					if( val.Value > 0 )
					{
						// Truncating to int drops fractions each frame, e.g. 16.9 ms counts as 16,
						// so timers run slightly slow.
						val.Value -= (int)(1000.0f*Time.deltaTime);
						if( val.Value < 0 )
						{
							val.Value = 0;
						}
					}
				}
			}
		}

		/// <summary>
		/// Takes off time passed while closed, clamped at zero, and only for timers still running.
		/// </summary>
		public void Adjust( int ms )
		{
			if( timers != null )
			{
				Dictionary<string, DataVar<int>> intVars = timers.GetInts();
				
				foreach( DataVar<int> val in intVars.Values )
				{
					if( val.Value > 0 )
					{
						val.Value -= ms;
						if( val.Value < 0 )
						{
							val.Value = 0;
						}
					}
				}
			}
		}
	}
}
