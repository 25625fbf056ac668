/*
 * Holds a control scheme as a ScriptableObject asset. It has flags for jumping, in-air steering,
 * lane changes and jump feel, plus on-screen buttons that each map a screen rectangle to a key and
 * a button flag. Copy reloads the asset from Resources by this object's name and instantiates a
 * clone, so runtime edits such as the swipe toggle can go to the clone rather than the loaded
 * asset.
 */
using IXTADOR.Core;
using IXTADOR.Core.Events;
using System;
using UnityEngine;

namespace IXTADOR.Lanrirex
{
    [Serializable]
    public class ScreenSpaceButton
    {
        public string m_id;
        public Rect m_rect;
        public KeyCode m_key;
        public bool m_supportedWithSwipeControls;
        public eButtonFlags m_buttonFlag;

        public ScreenSpaceButton()
        {

        }

        /// <summary>
        /// Fills every field at once; the empty constructor above leaves them at their defaults.
        /// </summary>
        public ScreenSpaceButton(string idArg, Rect r, KeyCode keyArg, bool testWithSwipeControls, eButtonFlags buttonId)
        {
            m_id = idArg;
            m_rect = r;
            m_key = keyArg;
            m_supportedWithSwipeControls = testWithSwipeControls;
            m_buttonFlag = buttonId;
        }
    }


    [Serializable]
    public class ControlsConfig : ScriptableObject
    {
        [Header("Controls Summary:")]
        public string description;
        public bool jumpSupported;
        public bool allowInAirSteer;
        
        [Header("Play Options:")]
        public bool safeLaneChanges;



        // if this grows larger than 16 things will break... but that shouldn't happen unless
        // a ridiculous number of buttons are used. ... check eButtonFlags
        public ScreenSpaceButton[] buttons;

        [Header("Lane Changing Options:")]
        public bool swipeControls = true; // Controls lane change controls only.

        [Header("Jumping Options:")]
        public bool variableJumpHeight = true;
        public bool gravityRetarder = true; // Local physics BOOST

        public ControlsConfig Copy( )
        {
            // This only works when an asset sits at a Resources path equal to this object's name,
            // and when it loads as a ControlsConfig; otherwise the cast yields null.
            return Instantiate(Resources.Load(name)) as ControlsConfig;
        }

        public void ToggleSwipeSupport()
        {
            swipeControls = !swipeControls;
        }

        public void SetSwipeSupport(bool bEnabled)
        {
            swipeControls = bEnabled;
        }
    }
}
