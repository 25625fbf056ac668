/*
 * Counts each positive int in the timers DataTable down toward zero in milliseconds: once per
 * frame from frame time, and in one step through Adjust for time that passed while away.
 */
using UnityEngine;
using System.Collections.Generic;

using IXTADOR.Core.Data;

namespace IXTADOR.Core
{
	public class CooldownTimers : MonoBehaviour
	{
		public DataTable timers;

		// The fraction of a millisecond not yet counted, carried to the next frame.
		private float msCarry = 0;

		void Update()
		{
			if( timers != null )
			{
				Dictionary<string, DataVar<int>> intVars = timers.GetInts();
				// With 16.7 ms frames, the first frame subtracts 16 and a later one 17 once the
				// carried fractions pass 1.
				msCarry += 1000.0f*Time.deltaTime;
				int ms = (int)msCarry;
				msCarry -= ms;
				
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

		/// <summary>
		/// Zero and negative timers are skipped, and none is taken below zero.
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
