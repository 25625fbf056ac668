/*
 * Builds a plain-text support message by adding game-specific lines to the base body: the selected
 * avatar name from UIDisplayDataTable, short descriptions of the unlocked characters, a cloud save
 * dump, and the current settings. Every value is read from data tables, GameGlobals and
 * PlayerPrefs when GenerateBody runs, so the report shows live state.
 */
using System;
using System.Text;
using UnityEngine;
using Oblebex;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Core.Diagnostics;
using IXTADOR.Lanrirex;

/// <summary>
/// Lanrirex specific customer support helper
/// </summary>
public class EBCustomerSupportHelper : MULCustomerSupportHelper
{
    /// <summary>
    /// GenerateBody reads the selected avatar name from this table with no null check, so it has to
    /// be assigned first.
    /// </summary>
    public DataTable UIDisplayDataTable;

    public override string GenerateBody()
    {
        var settingsTable = DataManager.Instance.GetTableByName("GameSettings");
        var body = new StringBuilder();

        body.Append(base.GenerateBody() + "\n");
        body.Append("Selected Character: " + UIDisplayDataTable.GetString("UI_SelectionAvatarName", true).Value + "\n");
        var unlockedChars = GameGlobals.Instance.GetUnlockedCharacters();

        var unlockedCharNames = new string[unlockedChars.Count];
        for(int i = 0; i < unlockedChars.Count; i++) {
            unlockedCharNames[i] = unlockedChars[i].descriptionShort;
        }

        body.Append("Unlocked Characters: " + String.Join(", ", unlockedCharNames) + "\n");

        var cloudSaveEnabled = PlayerPrefsUtil.GetBool("EB_CloudSaveEnabled");

        // Rounding through decimal keeps the report short; for example, a stored 0.7500001 prints
        // as 0.75 instead of a long float string.
        decimal musicVolume = Math.Round((decimal)settingsTable.GetFloat("MUSICVolume", true).Value, 2);
        decimal sfxVolume = Math.Round((decimal)settingsTable.GetFloat("SFXVolume", true).Value, 2);

        // The cloud save data is serialized only when the PlayerPrefs flag is set; otherwise a
        // fixed notice is written in its place.
        body.Append("Cloud Save Data dump: \n" + (cloudSaveEnabled ? EBCloudData.FromCurrentSessionData().ToString() : "Cloud Save not enabled") + "\n");
        body.Append("Settings:" +
                    "\n\tMusic Volume: " + musicVolume +
                    "\n\tSFX Volume: " + sfxVolume +
                    "\n\tNotifications: " + (settingsTable.GetBool("NOTIFICATIONS", true).Value ? "On" : "Off") +
                    "\n\tShaders: " + (settingsTable.GetBool("SHADERS", true).Value ? "On" : "Off") +
                    "\n\tCloud Save: " + (cloudSaveEnabled ? "On" : "Off"));

        return body.ToString();
    }
}
