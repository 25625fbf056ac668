/*
 * Shows a panel for showTime seconds, plays an optional exit animation, waits exitTime, then hides
 * this object or opens targetPanel through the menu manager. If the data table's skipIfTrue flag
 * is already true on enable, it finishes immediately; a full run stores showOncePerSession into
 * that flag.
 */
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex.Menus;
using System.Collections;
using UnityEngine;

namespace IXTADOR.Lanrirex.UI
{
    public class PanelTimedTransition : MonoBehaviour
    {
        Animator animator;

        public string targetPanel;

        public float showTime;
        public float exitTime;

        public bool showOncePerSession;
        public string skipIfTrue;

        public string exitAnimation;

        public DataTable dataTableRef;

        #region Unity Functions

        private void Start()
        {
            animator = GetComponent<Animator>();
        }

        private void OnEnable()
        {
            if(dataTableRef != null && !string.IsNullOrEmpty(skipIfTrue) &&
                dataTableRef.GetBool(skipIfTrue, true).Value == true)
            {
                Finished();
                return;
            }
            StartCoroutine(ExitTransition());
        }

        private void OnDisable()
        {
            // Disabling mid-sequence cancels the timed exit, so enabling again starts it over from
            // the beginning.
            StopAllCoroutines();
        }

        #endregion

        #region Coroutines

        IEnumerator ExitTransition()
        {
            // Animator is assigned in Start, which runs after the first OnEnable; this wait lets
            // that happen before animator is read below.
            yield return new WaitForSeconds(showTime);

            if (animator != null && exitAnimation != null && exitAnimation != string.Empty)
            {
                animator.Play(exitAnimation);
            }

            yield return new WaitForSeconds(exitTime);

            Finished();

            if (dataTableRef != null && !string.IsNullOrEmpty(skipIfTrue))
            {
                dataTableRef.GetBool(skipIfTrue, true).Value = showOncePerSession;
            }
        }

        #endregion

        #region Private Functions

        void Finished()
        {
            // An empty target means the panel simply hides itself instead of navigating.
            if(string.IsNullOrEmpty(targetPanel))
            {
                gameObject.SetActive(false);
            }
            else
            {
                MenuManager.Instance.GoToPanel(targetPanel);
            }
        }

        #endregion
    }
}
