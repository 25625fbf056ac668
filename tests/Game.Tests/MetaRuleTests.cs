using System.Text;
using UnityEngine;
using Xunit;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex;

namespace Game.Tests {
	/// <summary>The rules under the cloud save, the avatar locks and the test drive.</summary>
	public class MetaRuleTests {
		[Fact]
		public void CloudDataMergeKeepsAllProgressButNotTheOtherCoins() {
			var local = new EBCloudData(new[] { true, false, false }, 120.5f, 10);
			local.Merge(new EBCloudData(new[] { false, true }, 98f, 99));
			Assert.Equal(new[] { true, true, false }, local.UnlockedCharacters);
			Assert.Equal(120.5f, local.BestDistance);
			Assert.Equal(10, local.Coins);
			local.Merge(new EBCloudData(new[] { false, false, true, true }, 300f, 0));
			Assert.Equal(new[] { true, true, true }, local.UnlockedCharacters);
			Assert.Equal(300f, local.BestDistance);
		}

		[Fact]
		public void CloudDataRoundTripsThroughBytesAndText() {
			var data = new EBCloudData(new[] { true, false, true }, 456.25f, 321);
			foreach (EBCloudData back in new[] { EBCloudData.FromByteArray(data.ToByteArray()), EBCloudData.FromString(data.ToXmlString()) }) {
				Assert.Equal(data.UnlockedCharacters, back.UnlockedCharacters);
				Assert.Equal(456.25f, back.BestDistance);
				Assert.Equal(321, back.Coins);
			}
			Assert.Equal("Unlocked Characters: 2", data.GetDescription());
		}

		[Fact]
		public void CloudDataFromBadInputIsNull() {
			Assert.Null(EBCloudData.FromString(null));
			Assert.Null(EBCloudData.FromString(""));
			Assert.Null(EBCloudData.FromString("not a save"));
			Assert.Null(EBCloudData.FromString("<OtherData><Coins>5</Coins></OtherData>"));
			// a save that names an outside entity is refused, not fetched
			Assert.Null(EBCloudData.FromString("<?xml version=\"1.0\"?><!DOCTYPE EBCloudData [<!ENTITY x SYSTEM \"file:///etc/hostname\">]><EBCloudData><Coins>&x;</Coins></EBCloudData>"));
			Assert.Null(EBCloudData.FromByteArray(Encoding.UTF8.GetBytes("<EBCloudData><Coins>")));
			Assert.Null(EBCloudData.FromByteArray(new byte[] { 0xff, 0x00, 0x13 }));
		}

		[Fact]
		public void CloudDataOnlyUnlocksAndRaisesTheBestLocally() {
			World.Launch();
			AvatarConfig[] avatars = GameGlobals.Instance.avatars;
			avatars[1].Unlock();
			GameGlobals.Instance.bestDistance = 500f;
			// the cloud knows avatar 2 and a shorter best, has avatar 1 locked and one avatar this version lacks
			var cloud = new bool[avatars.Length + 1];
			cloud[2] = cloud[avatars.Length] = true;
			new EBCloudData(cloud, 200f, 0).WriteToLocalData();
			Assert.False(avatars[1].locked);
			Assert.False(avatars[2].locked);
			Assert.True(avatars[3].locked);
			Assert.Equal(500f, GameGlobals.Instance.bestDistance);
			new EBCloudData(new bool[1], 800f, 0).WriteToLocalData();
			Assert.Equal(800f, Content.GlobalsTable.GetFloat("best_distance").Value);
		}

		static AvatarConfig Avatar(DataTable table) {
			var a = ScriptableObject.CreateInstance<AvatarConfig>();
			a.unlockedKey = "avatar_locked_X";
			a.dataTableRef = table;
			return a;
		}

		/// <summary>Clicks through to a reloaded gameplay scene and waits for its start panel.</summary>
		static void Reload(params string[] clicks) {
			World.Do(clicks);
			World.StepUntil(() => CoreTests.Shown("Panel_START"), 300, "start panel");
			World.Do("frames 3");
		}

		[Fact]
		public void TestDriveLendsTheLockedRiderForItsDrivesOnly() {
			CoreTests.ToMenu();
			// a test drive of Pixel Pete, taken while Rookie was selected, with one drive left
			DataVar<int> selection = Content.SettingsTable.GetInt("AvatarSelection"), trial = Content.SettingsTable.GetInt("TestDriveAvatar");
			DataVar<int> drives = Content.StatsTable.GetInt("counter_test_drives");
			selection.Value = trial.Value = 3;
			drives.Value = 1;
			Content.StatsTable.GetString("id_test_drive").Value = "ID_AVATAR_06";
			Content.GlobalsTable.GetBool("first_time_user_experience").Value = false;
			CoreTests.ToGameplay();
			AvatarConfig pete = GameGlobals.Instance.avatars[3];
			Assert.True(pete.locked && pete.isSelectableForPlay());
			World.Do("click Ride");
			Assert.Equal(0, drives.Value);

			// none left: the trial is over and Rookie rides again
			World.StepUntil(() => CoreTests.Shown("Panel_GAME_OVER"), 3000, "game over");
			Reload("click Retry");
			Assert.Equal(0, selection.Value);
			Assert.Equal(-1, trial.Value);
			Assert.Equal("", Content.StatsTable.GetString("id_test_drive").Value);
			Assert.False(pete.isSelectableForPlay());
			Assert.Equal("Rookie", CoreTests.Text("RiderName"));

			// a trial rider unlocked meanwhile stays selected, and its trial is over
			selection.Value = trial.Value = 3;
			drives.Value = 2;
			pete.Unlock();
			Reload("click Riders", "frames 2", "click CharacterBack");
			Assert.Equal(3, selection.Value);
			Assert.Equal(-1, trial.Value);
			Assert.Equal("Pixel Pete", CoreTests.Text("RiderName"));
		}

		[Fact]
		public void AvatarLockFreePlayAndUnlock() {
			World.Clear();
			DataTable table = Content.Table("Locks", ("avatar_locked_X", true, true));
			AvatarConfig avatar = Avatar(table);
			Assert.True(avatar.locked);
			Assert.False(avatar.isSelectableForPlay());

			avatar.bTimeLimitedFreePlay = true;
			Assert.True(avatar.locked);
			Assert.True(avatar.isSelectableForPlay());

			avatar.Unlock();
			Assert.False(avatar.locked);
			Assert.False(avatar.bTimeLimitedFreePlay);
			Assert.False(table.GetBool("avatar_locked_X").Value);
			// the lock lives in the table: another config on it (a later session's clone) sees the unlock
			Assert.True(Avatar(table).isSelectableForPlay());
		}
	}
}
