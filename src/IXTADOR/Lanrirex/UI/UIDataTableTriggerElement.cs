/*
 * Shows a UI object once each time a bool in a data table becomes true. Start hides the assigned
 * object; when none is assigned, it targets this GameObject without hiding it. Each frame, Update
 * reads the bool from the assigned table or the global game table. When the bool is true, Update
 * sets it back to false and activates the object. The flag therefore works as a one-shot trigger,
 * and nothing here hides the object again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using IXTADOR.Core;
using IXTADOR.Core.Data;

namespace IXTADOR.Lanrirex.UI
{
    public class UIDataTableTriggerElement : MonoBehaviour
    {
        public GameObject m_pUIObjRef;
        public string refId;
        public DataTable refTable;
        DataVar<bool> dataVar;

        void Start()
        {
            if(m_pUIObjRef == null)
            {
                // With no object assigned, this GameObject is the target and keeps its current
                // active state.
                m_pUIObjRef = gameObject;
            }
            else
            {
                m_pUIObjRef.SetActive(false);
            }
        }

        void GetDataVar()
        {
            if (dataVar == null)
            {
                if (!String.IsNullOrEmpty(refId))
                {
                    // A lookup happens only when some table exists; until then dataVar stays null
                    // and GetVar returns its default.
                    if (GameGlobals.Instance.GameGlobalTable != null || refTable != null)
                    {
                        if (refTable != null)
                        {
                            dataVar = refTable.GetBool(refId);
                        }
                        else
                        {
                            dataVar = GameGlobals.Instance.GameGlobalTable.GetBool(refId);
                        }
                    }
                }
            }
        }

        bool SetVar(bool val)
        {
            GetDataVar();
            
            if (dataVar != null)
            {
                dataVar.Value = val;
                
                return true;
            }

            return false;
        }

        bool GetVar(bool bDefault)
        {
            GetDataVar();

            if (dataVar != null)
            {
                return (dataVar.Value);
            }


            return bDefault;
        }

        void Update()
        {
            bool bShowPanel = GetVar(false);

            if (bShowPanel == true)
            {
                // Resetting the flag consumes the trigger, so later frames do nothing until
                // something sets it true again.
                dataVar.Set(false);

                if (m_pUIObjRef != null)
                {
                    m_pUIObjRef.SetActive(bShowPanel);
                }
            }            
        }
    }
}
