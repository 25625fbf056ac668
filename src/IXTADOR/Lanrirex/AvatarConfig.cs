using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex.GameItems;
using System;
using UnityEngine;

namespace IXTADOR.Lanrirex
{
    /// <summary>
    /// Adds lock state, per-avatar effects and audio on top of the general item settings.
    /// </summary>
    [Serializable]
    public class AvatarConfig : GameItemConfig
    {

        public string audioEventSuffix;
        public bool bTimeLimitedFreePlay;

        public GameObject helmetPrefab;

        public GameObject vfxBoostPrefab;
        public GameObject vfxImpactObstaclePrefab;
        public GameObject vfxWipeoutPrefab;

        public Texture roadTexture; // Here temporarily until another level of abstraction into ScriptableObject designed for shader overrides.

        DataVar<bool> dataVarLocked;
        
        public bool locked
        {
            get
            {
                // locked reads the bool at unlockedKey, defaulting to true when missing or without
                // a table, so it is true when the stored value is true despite the key name.
                bool rtn = true;

                if (dataVarLocked == null)
                {
                    if (dataTableRef != null)
                    {
                        dataVarLocked = dataTableRef.GetBool(unlockedKey, true);
                    }
                }

                if (dataVarLocked != null)
                {
                    rtn = dataVarLocked.Value;
                }

                return rtn;
            }
        }
        
        /// <summary>
        /// A locked avatar may still be played while bTimeLimitedFreePlay is set.
        /// </summary>
        public bool isSelectableForPlay()
        {
            if (locked == false)
            {
                return true;
            }

            if (bTimeLimitedFreePlay == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlocking also ends free play, so the state cannot report both.
        /// </summary>
        public void Unlock()
        {
            if (locked == true)
            {
                dataVarLocked.Value = false;
                bTimeLimitedFreePlay = false;
            }
        }

        public DataVar<bool> getLockedDataVar()
        {
            if (dataVarLocked == null)
            {
                if (dataTableRef != null)
                {
                    dataVarLocked = dataTableRef.GetBool(unlockedKey, true);
                }
            }

            return dataVarLocked;
        }
    }

}
