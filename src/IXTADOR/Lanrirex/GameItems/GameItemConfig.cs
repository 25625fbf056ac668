/*
 * Describes a game item as a ScriptableObject. It holds display text, sprite, texture and prefab
 * visuals, tints, a cost in a named currency, store SKUs, extra key/value parameters, and the data
 * table plus key where the item's lock state lives.
 */
using IXTADOR.Core;
using IXTADOR.Core.Data;
using System;
using UnityEngine;

namespace IXTADOR.Lanrirex.GameItems
{
    [Serializable]
    public class GameItemConfig : ScriptableObject
    {
        public string id;
        public string description;
        public string descriptionShort;

        public Sprite uiSprite;
        public Texture uiTexture;
        public UnityEngine.UI.RawImage uiRawImage;
        public Color customTint;
        public Color customTintHilight;
        public GameObject uiPrefab;
        public GameObject gameplayPrefab;

        public int cost;
        public string currencyId;

        /// <summary>
        /// AvatarConfig reads a bool at this key in dataTableRef with default true and treats true
        /// as locked.
        /// </summary>
        public string unlockedKey;
        public DataTable dataTableRef;

        public string googleSku;
        public string appleSku;

        // Native hooks
        public UnityEngine.ScriptableObject objRef;

        public DataTable customParams; // Custom key / value per customer (think... video related messaging for example)
    }
}
