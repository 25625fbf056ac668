using System.Collections.Generic;
using IXTADOR.Core;
using IXTADOR.Core.Data;

namespace IXTADOR.Lanrirex
{
	/// <summary>
	/// Something the rider takes: a collectable (coin, helmet, gas can, critter), a speed modifier
	/// or a ramp booster. data holds what it gives: a collectable's ints, a booster's SpeedFactor
	/// and Duration, a ramp's UpForce.
	/// </summary>
	public class Pickup : Trigger
	{
		public ePickupType id;
		public DataTable data;
		/// <summary>
		/// A critter that rides along as a passenger.
		/// </summary>
		public bool bPassenger;

		/// <summary>
		/// Adds each int of data to the GameGlobalsTable int of the same name.
		/// </summary>
		public void Collected()
		{
			if (data == null)
				return;

			DataTable globals = GameGlobals.Instance.GameGlobalTable;
			foreach (KeyValuePair<string, DataVar<int>> item in data.GetInts())
			{
				DataVar<int> target = globals.GetInt(item.Key, true);
				if (target != null)
					target.Value += item.Value.Value;
			}
		}

		public bool IsPassenger()
		{
			return bPassenger;
		}

		public void ShowFX()
		{
			SpawnVfx();
		}
	}
}
