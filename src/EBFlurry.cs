using UnityEngine;

using Oblebex;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex;


/// <summary>
/// Event names and parameter keys shared by analytics calls; the strings must match what the
/// analytics dashboard expects.
/// </summary>
public class EBFlurry : MULFlurry
{
	#region MACHINES

	/// <summary>
	/// Event to be logged when gameplay starts
	/// </summary>
	public const string k_EventName_StartPlay = "StartPlay";

	/// <summary>
	/// Event to be logged when game ends
	/// </summary>
	public const string k_EventName_GameOver = "GameOver";

	/// <summary>
	/// Gatcha buying event
	/// </summary>
	public const string k_EventName_GatchaUsed = "GatchaUsed";

	/// <summary>
	/// Share button clicked event
	/// </summary>
	public const string k_EventName_ShareButtonClicked = "ShareButtonClicked";

	/// <summary>
	/// Quest generated event
	/// </summary>
	public const string k_EventName_QuestCreated = "QuestCreated";

	/// <summary>
	/// Quest completed event
	/// </summary>
	public const string k_EventName_QuestCompleted = "QuestCompleted";

	/// <summary>
	/// Quest timed out event
	/// </summary>
	public const string k_EventName_QuestTimedOut = "QuestTimedOut";

	/// <summary>
	/// Character bought event
	/// </summary>
	public const string k_EventName_CharacterPurcahsed = "CharacterPurchased";

	/// <summary>
	/// Coins offered momentarily for purchase.
	/// </summary>
	public const string k_EventName_TestDrivePurchaseOffered = "TestDrivePurchaseOffered";

	/// <summary>
	/// Event for whether or not the player made an offered purchase
	/// </summary>
	public const string k_EventName_TestDrivePurchaseMade = "TestDrivePurcahseMade";

	/// <summary>
	/// When a test drive Character is chosen and used wasted.
	/// </summary>
	public const string k_EventName_TestDrivenChosen = "TestDriveChosen";

	/// <summary>
	/// When a special/promotional/test drive character is shown, this is logging such occurances.
	/// </summary>
	public const string k_EventName_TestDriveBannerPresented = "TestDrivePresented";

	#region NOTIFICATIONS

	/// <summary>
	/// When the player enables notification permission from the OS's prompt.
	/// </summary>
	public const string k_EventName_NotificiationPermissionEnabled = "NotificationPermissionEnabled";

	/// <summary>
	/// When the app is launched from a notification.
	/// </summary>
	public const string k_EventName_NotificiationLaunch = "NotificationLaunch";

	#endregion NOTIFICATIONS

	/// <summary>
	/// Event for whether or not the easter egg cat has been clicked
	/// </summary>
	public const string k_EventName_EasterEggClicked = "EasterEggClicked";



	#endregion MACHINES

	#region GETTING TYPE

	/// <summary>
	/// Event format when a banner is shown to the user where {0} is type of banner
	/// </summary>
	public const string k_VariableEventName_BannerPresented = "{0}BannerPresented";

	/// <summary>
	/// Event format when a banner is clicked by the user where {0} is type of banner
	/// </summary>
	public const string k_VariableEventName_BannerClicked = "{0}BannerClicked";

	/// <summary>
	/// Event format for the number of unlocked characters where {0} is the count
	/// </summary>
	public const string k_VariableEventName_CharacterCount = "Unlocked{0}Characters";

	#endregion GETTING TYPE

	#region VARIABLES

	#region EVENT PARAMETER LIST KEYS

	////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Coin parameter
	/// </summary>
	public const string k_EventParameter_Coins = "Coins";

	/// <summary>
	/// Chracter parameter
	/// </summary>
	public const string k_EventParameter_Character = "Character";

	/// <summary>
	/// Total Distance parameter
	/// </summary>
	public const string k_EventParameter_Distance = "Distance";
	
	/// <summary>
	/// Ending Obstacle parameter
	/// </summary>
	public const string k_EventParameter_CrashedOn = "CrashedOn";

	/// <summary>
	/// Character bought parameter
	/// </summary>
	public const string k_EventParameter_AvatarGained = "AvatarGained";

	/// <summary>
	/// Gatcha new or repeat character parameter
	/// </summary>
	public const string k_EventParameter_NewOrRepeat = "NewOrRepeat";

	/// <summary>
	/// Coins that the player spent parameter
	/// </summary>
	public const string k_EventParameter_CoinsSpent = "CoinsSpent";

	/// <summary>
	/// Coins that the player earned in the game
	/// </summary>
	public const string k_EventParameter_CoinsEarned = "CoinsEarned";

	/// <summary>
	/// Whether this coin offer is the right before it disappears forever.
	/// </summary>
	public const string k_EventParameter_FinalOffer = "FinalOffer";

	/// <summary>
	/// How many coins a player is offered for buying some other product.
	/// </summary>
	public const string k_EventParameter_CoinsOffered = "CoinsOffered";

	/// <summary>
	/// Type parameter
	/// </summary>
	public const string k_EventParameter_Type = "Type";

	/// <summary>
	/// Price of character that the player bought (zero if bought with timer coins)
	/// </summary>
	public const string k_EventParameter_Cost = "Cost";
	
	/// <summary>
	/// Reward that the player gets
	/// </summary>
	public const string k_EventParameter_BonusCoins = "BonusCoins";

	/// <summary>
	/// Offers that remain before the timer disappears
	/// </summary>
	public const string k_EventParameter_OffersRemaining = "OffersRemaining";

	/// <summary>
	/// When a player launches an app from a notification, which one?
	/// </summary>
	public const string k_EventParameter_WhichNotification = "WhichNotification";

	/// <summary>
	/// App shown parameter
	/// </summary>
	public const string k_EventParameter_AppShown = "AppShown";

	/// <summary>
	/// Source of any event indicating where it comes from and what it is related to.
	/// </summary>
	public const string k_EventParameter_Source = "Source";

	/// <summary>
	/// Difficulty of this quest, to qauntify it's difficulty.
	/// </summary>
	public const string k_EventParameter_Difficulty = "Difficulty";

	#endregion EVENT PARAMETER LIST KEYS

	/// <summary>
	/// Component added to a StartPlay or other event name for a banner shown or clicked.
	/// </summary>
	public const string k_EventNameComponent_TestDriveBanner = "TEST_DRIVE";

	/// <summary>
	/// Component added to a StartPlay or other event name for a purchase banner shown or clicked.
	/// </summary>
	public const string k_EventNameComponent_TestDrivePurchaseBanner = "TEST_DRIVE_PURCHASE";

	/// <summary>
	/// Component added to a StartPlay or other event name for a promoted character banner shown or clicked.
	/// </summary>
	public const string k_EventNameComponent_PromotedCharacterBanner = "PROMOTED_CHARACTER";

	#endregion VARIABLES

	#region Flurry Logging

	/// <summary>
	/// Static and not assigned in this class; they stay null until set elsewhere.
	/// </summary>
	public static DataTable GameGlobalsDataTable;
	public static DataTable GameSettingsDataTable;

	public static void SendAppropriateCharactersUnlockedEvent ()
	{
		// Logs a separate event name for each count rather than a parameter.
		MULFlurry.LogEvent(string.Format(k_VariableEventName_CharacterCount, IXTADOR.Core.GameGlobals.Instance.GetCharactersUnlockedCount()));
	}

	#endregion Flurry Logging
}
