/*
 * Moves one integer data value toward a target integer a step at a time, so a counter visibly
 * ticks up or down. Both values are DataVar<int> entries found by id in the assigned table, or in
 * the global game table when no table is set. Update retries the lookups every frame until both
 * are resolved. After that, each frame recomputes the gap and, if no tick is running, starts a
 * coroutine. The coroutine waits tickTime, moves one unit, then adds one larger step of 10, 100 or
 * 1000 chosen from the gap's digits. The bAwarding flag keeps at most one tick in flight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Core;
using IXTADOR.Core.Data;

namespace IXTADOR.Lanrirex.UI
{
    public class UIDataTableTargetInt : MonoBehaviour
    {
        public string refId;
        public DataTable refTable;

        public string refIdTarget;
        public DataTable refTableTarget;

        protected DataVar<int> dataVar;
        protected DataVar<int> dataVarTarget;
        public float tickTime;

        private int delta = 0;
        private bool bAwarding = false;

        protected virtual void Start()
        {
            
        }

        /// <summary>
        /// Resolves dataVar once and caches it. It stays null while refId is empty or no table
        /// exists, and Update calls again later.
        /// </summary>
        protected void GetDataVar()
        {
            if (dataVar == null)
            {
                if (!String.IsNullOrEmpty(refId))
                {
                    if (GameGlobals.Instance.GameGlobalTable != null || refTable != null)
                    {
                        if (refTable != null)
                        {
                            dataVar = refTable.GetInt(refId);
                        }
                        else
                        {
                            dataVar = GameGlobals.Instance.GameGlobalTable.GetInt(refId);
                        }
                    }
                }
            }
        }

        protected void GetDataVarTarget()
        {
            if (dataVarTarget == null)
            {
                if (!String.IsNullOrEmpty(refIdTarget))
                {
                    if (GameGlobals.Instance.GameGlobalTable != null || refTableTarget != null)
                    {
                        if (refTableTarget != null)
                        {
                            dataVarTarget = refTableTarget.GetInt(refIdTarget);
                        }
                        else
                        {
                            dataVarTarget = GameGlobals.Instance.GameGlobalTable.GetInt(refIdTarget);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 when no DataVar could be resolved.
        /// </summary>
        protected int GetVar()
        {
            GetDataVar();

            if (dataVar != null)
            {
                return dataVar.Value;
            }

            return -1;
        }

        protected virtual void Update()
        {
            if (dataVar != null && dataVarTarget != null)
            {
                // A positive gap means the value must rise; for example, target 250 and value 200
                // give 50.
                delta = dataVarTarget.Value - dataVar.Value;

                if (!bAwarding)
                {
                    if (delta != 0)
                    {
                        StartCoroutine(AwardTickOnce());
                    }
                }
            }
            else
            {
                if (dataVar == null)
                {
                    GetDataVar();
                }

                if (dataVarTarget == null)
                {
                    GetDataVarTarget();
                }
            }
        }

        private IEnumerator<WaitForSeconds> AwardTickOnce()
        {
            bAwarding = true;

            yield return new WaitForSeconds(tickTime);

            // Update keeps refreshing delta during the wait. A gap that reached zero gives sign 1,
            // but both adjust methods then leave the value alone.
            int sign = Mathf.Sign(delta) > 0 ? 1 : -1;


            // Trace for a gap of 250. The unit step leaves 249. At div 10, 249 mod 100 is 49 and
            // count is 4, so 10 is added, the gap becomes 239, and the larger places are not
            // tried.
            AdjustIntUnconditional(sign);

            if (!AdjustIntConditional(10 * sign))
            {
                if (!AdjustIntConditional(100 * sign))
                {
                    AdjustIntConditional(1000 * sign);
                }
            }

            bAwarding = false;

            yield return null;
        }

        void OnDisable()
        {
            // A tick stopped here is started again by Update once the object is back.
            StopAllCoroutines();
            // Clearing the flag matters because the stopped coroutine never reaches its own reset,
            // and Update would otherwise start no further ticks.
            bAwarding = false;
        }


        /// <summary>
        /// Always moves one unit while a gap remains, so the value reaches the target even when no
        /// digit-based step applies.
        /// </summary>
        private bool AdjustIntUnconditional(int sign)
        {
            if (delta != 0)
            {
                dataVar.Value = dataVar.Value + 1 * sign;
                delta = dataVarTarget.Value - dataVar.Value;

                return true;
            }

            return false;
        }

        private bool AdjustIntConditional(int div)
        {
            // diff is the gap's remainder modulo div*10, and count is the digit at div's place.
            // Because div carries the sign, a negative gap also gives a non-negative count; for
            // example, -249 at div -10 gives count 4.
            int diff = delta - (delta / (div * 10)) * (div * 10);

            int count = diff / div;

            if (count > 1)
            {
                dataVar.Value = dataVar.Value + div;

                delta = dataVarTarget.Value - dataVar.Value;

                return true;
            }
            else if (count == 1)
            {
                dataVar.Value = dataVar.Value + div;

                delta = dataVarTarget.Value - dataVar.Value;
            }

            return false;
        }
    }

}
