using System.Text;
using UnityEngine;
using Xunit;
using IXTADOR.Core;
using IXTADOR.Core.Data;
using IXTADOR.Lanrirex;

namespace Game.Tests {
	/// <summary>The rules under the cloud save and the avatar locks.</summary>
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
