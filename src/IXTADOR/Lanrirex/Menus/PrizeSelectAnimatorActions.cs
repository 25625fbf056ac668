/*
 * Forwards animation events from a child animator to the PrizeSelect found among its parents,
 * which plays the reveal's sound cues and advances its state when the reveal ends.
 */
using UnityEngine;

namespace IXTADOR.Lanrirex.Menus
{
	public class PrizeSelectAnimatorActions : MonoBehaviour
	{
		public PrizeSelect prizeSelect;

		// Use this for initialization
		void Start ()
		{
			prizeSelect = GetComponentInParent<PrizeSelect>();	
		}

		public void ANIMATOR_Finishing()
		{
			prizeSelect.AnimationFinished();
		}

		public void ANIMATOR_BoxShake()
		{
			prizeSelect.BoxShake();
		}

		public void ANIMATOR_CharacterAppears()
		{
			prizeSelect.CharacterAppears();
		}
	}
}
