/*
 * Drains an award integer into a target integer a little at a time. Both variables are resolved
 * lazily from Update, and once both exist, a coroutine ticks every awardTickTime while the award
 * stays positive. bAwarding keeps only one tick pending at a time.
 */
using UnityEngine;
using System.Collections;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Puzzle;
using IXTADOR.Core.Audio;

namespace IXTADOR.Lanrirex.UI
{
	public class UIDataTableAwardInt : MonoBehaviour
	{
		public string refId;
		public DataTable refTable;
		public string refIdAward;
		public DataTable refTableAward;

		protected DataVar<int> dataVar;
		protected DataVar<int> dataVarAward;

		public float awardTickTime;

		private bool bAwarding;

		protected virtual void Start()
		{

		}

		protected void GetDataVar()
		{
			if(dataVar == null)
			{
				if(string.IsNullOrEmpty(refId) == false)
				{
					if (GameGlobals.Instance.GameGlobalTable != null || refTable != null)
					{
						if(refTable != null)
						{
							dataVar = refTable.GetInt(refId, false);
						}
						else
						{
							dataVar = GameGlobals.Instance.GameGlobalTable.GetInt(refId, false);
						}
					}
				}
			}
		}

		protected void GetDataVarAward()
		{
			if(dataVarAward == null)
			{
				if(string.IsNullOrEmpty(refIdAward) == false)
				{
					if (GameGlobals.Instance.GameGlobalTable != null || refTableAward != null)
					{
						if(refTableAward != null)
						{
							dataVarAward = refTableAward.GetInt(refIdAward, false);
						}
						else
						{
							dataVarAward = GameGlobals.Instance.GameGlobalTable.GetInt(refIdAward, false);
						}
					}
				}
			}
		}

		protected int GetVar()
		{
			GetDataVar();

			if(dataVar != null)
			{
				return( dataVar.Value );
			}
			return -1;
		}

		/// <summary>
		/// Starts a tick only when both variables exist; until then each frame keeps retrying
		/// whichever lookup is still missing.
		/// </summary>
		protected virtual void Update() 
		{
			if( dataVar != null && dataVarAward != null )
			{
				if( bAwarding == false && dataVarAward.Value > 0 )
				{
					StartCoroutine( AwardTickOnce() );
				}
			}
			else
			{
				if( dataVar == null )
				{
					GetDataVar();
				}
				
				if( dataVarAward == null )
				{
					GetDataVarAward();
				}
			}
		}

		/// <summary>
		/// One tick tries steps of 1000, 100, 10 and 1 in turn, each reading the award as it
		/// stands. An award of 2500 moves 1000, 100, 10 and 1, leaving 1389; an award of 5 moves
		/// only 1, leaving 4.
		/// </summary>
		IEnumerator AwardTickOnce()
		{
			bAwarding = true;

			yield return new WaitForSeconds(awardTickTime);

			AwardAmount(1000);
			AwardAmount(100);
			AwardAmount(10);
			AwardAmount(1);

			bAwarding = false;

			yield return null;
		}

		void OnDisable()
		{
			// A tick stopped here is started again by Update once the object is back.
			StopAllCoroutines();
			bAwarding = false;
		}

		/// <summary>
		/// Returns true when the large-step branch applied; the 1-step branch also transfers but
		/// returns false.
		/// </summary>
		bool AwardAmount(int div)
		{
			int val = dataVarAward.Value;

			// The step applies only when val/div is at least 2, so an award of exactly 1000 skips
			// the 1000 step. The step of 1 always applies.
			if(val/div > 1)
			{
				dataVar.Value += div;
				dataVarAward.Value -= div;
				return true;
			}
			else if(div == 1)
			{
				dataVar.Value += div;
				dataVarAward.Value -= div;
			}
			return false;
		}
	}
}
