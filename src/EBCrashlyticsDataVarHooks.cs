/*
 * Mirrors selected game values into Crashlytics custom keys, so crash reports carry the latest
 * coins, distances and chosen avatar. Start resets the debug status key, then subscribes handlers
 * to data variables in two DataManager tables. Each handler writes the variable's current value as
 * text under a fixed key.
 */
using UnityEngine;

using Fabric.Crashlytics;
using IXTADOR.Core;
using IXTADOR.Core.Data;


public class EBCrashlyticsDataVarHooks : MonoBehaviour
{
    /// <summary>
    /// These are the key names seen in Crashlytics reports; the data-variable names looked up in
    /// Start are separate strings.
    /// </summary>
    public const string kBestDistance = "BestDistance";
    public const string kDistance = "Distance";
    public const string kCoins = "Coins";
    public const string kCharacter = "Character";
    public const string kDebugStatus = "DebugStatus";
    public const string kLastSegmentSpawned = "LastSegmentSpawned";
    public const string kPlayerTrackSegment = "PlayerTrackSegment";

    void Start() //Awake occurs too early in initialization for DataManager.
    {
        Crashlytics.SetKeyValue(kDebugStatus, "Off");

        DataTable GlobalsDT = DataManager.Instance.GetTableByName("GameGlobalsTable");
        DataTable UIDT = DataManager.Instance.GetTableByName("UIDisplayTable");

        // Each handler runs only when its variable changes, so a key stays unset until the first
        // change after Start.
        GlobalsDT.GetInt("coins", true).OnChanged += CoinsChanged;
        GlobalsDT.GetFloat("best_distance", true).OnChanged += BestDistanceChanged;
        GlobalsDT.GetFloat("distance", true).OnChanged += DistanceChanged;
        UIDT.GetString("UI_SelectionAvatarName", true).OnChanged += AvatarChanged;

        //Set to true while alpha testing, giving struggling players a way to send you debug info AND crash the game 
        Crashlytics.SetDebugMode(false);
    }




    private void CoinsChanged(DataVar<int> coins)
    {
        // Numbers are stored as their ToString text, e.g. 1250 coins becomes "1250".
        Crashlytics.SetKeyValue(kCoins, coins.Value.ToString());
    }

    private void DistanceChanged(DataVar<float> d)
    {
        Crashlytics.SetKeyValue(kDistance, d.Value.ToString());
    }

    private void BestDistanceChanged(DataVar<float> bd)
    {
        Crashlytics.SetKeyValue(kBestDistance, bd.Value.ToString());
    }

    private void AvatarChanged(DataVar<string> name)
    {
        Crashlytics.SetKeyValue(kCharacter, name.Value);
    }

    private void LastTrackSegmentSpawnedChanged(DataVar<string> seg)
    {
        Crashlytics.SetKeyValue(kLastSegmentSpawned, seg.Value);
    }

    private void PlayerTrackSegmentChanged(DataVar<string> seg)
    {
        Crashlytics.SetKeyValue(kPlayerTrackSegment, seg.Value);
    }
}
