using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using IXTADOR.Core;
using IXTADOR.Lanrirex;
using IXTADOR.Lanrirex.LevelData;
using Bracket = IXTADOR.Lanrirex.GameTrackRandomization.Bracket;

namespace Game.Tests {
	public class RideRuleTests {
		static TrackPreset Preset(params string[] segments) {
			var preset = ScriptableObject.CreateInstance<TrackPreset>();
			preset.trackSegments = segments.Select(n => {
				var s = ScriptableObject.CreateInstance<TrackSegment>();
				s.name = n;
				return s;
			}).ToArray();
			return preset;
		}

		static Bracket Deal(Bracket.eDecodeType type, float seconds, params (float weight, TrackPreset preset)[] presets) {
			return new Bracket { decodeType = type, durationInSeconds = seconds,
				weightedSegments = presets.Select(p => new GameTrackRandomization.WeightedSegment { weight = p.weight, segments = p.preset }).ToArray() };
		}

		[Fact]
		public void TheWeightedPickFollowsTheWeights() {
			World.Clear();
			TrackPreset none = Preset("none"), a = Preset("a"), b = Preset("b"), c = Preset("c");
			Bracket bracket = Deal(Bracket.eDecodeType.Random, 0f, (0f, none), (10f, a), (30f, b), (60f, c));
			Random.InitState(5);
			var counts = new Dictionary<TrackPreset, int> { [none] = 0, [a] = 0, [b] = 0, [c] = 0 };
			for (int i = 0; i < 4000; i++) counts[bracket.WeightedPreset()]++;
			Assert.Equal(0, counts[none]);
			Assert.InRange(counts[a], 300, 500);
			Assert.InRange(counts[b], 1050, 1350);
			Assert.InRange(counts[c], 2250, 2550);
			Assert.Null(Deal(Bracket.eDecodeType.Random, 0f).WeightedPreset());
		}

		[Fact]
		public void BracketsAdvanceAfterTheTutorialsSegmentsAndOnTimeButNeverPastTheLast() {
			World.Launch();
			var brackets = new[] {
				Deal(Bracket.eDecodeType.Serial, 0f, (100f, Preset("T1", "T2", "T3"))),
				Deal(Bracket.eDecodeType.Random, 40f, (50f, Preset("W1", "W2")), (50f, Preset("W3"))),
				Deal(Bracket.eDecodeType.Random, 10f, (100f, Preset("R1", "R2"))),
			};
			GameTrackRandomization Dealer() {
				var r = new GameObject("_GameTrackRandomization").AddComponent<GameTrackRandomization>();
				r.trackBrackets = brackets;
				r.Initilaize();
				return r;
			}
			string Next(GameTrackRandomization r) => r.GetSegmentForDecode().name;

			// a first-time rider gets the tutorial's segments in order, then the next bracket
			GameTrackRandomization dealer = Dealer();
			Assert.Equal(new[] { "T1", "T2", "T3" }, new[] { Next(dealer), Next(dealer), Next(dealer) });
			dealer.AdvanceTrackTimer(30f);	// the tutorial's time is not the next bracket's
			var warmUp = Enumerable.Range(0, 20).Select(i => { dealer.AdvanceTrackTimer(1f); return Next(dealer); }).ToList();
			Assert.All(warmUp, s => Assert.StartsWith("W", s));
			Assert.Contains("W3", warmUp);
			// a random bracket is left once its time is up, with the clock started again
			dealer.AdvanceTrackTimer(22f);
			Next(dealer);
			Assert.Equal(0f, dealer.trackTime);
			dealer.AdvanceTrackTimer(100f);
			Assert.All(Enumerable.Range(0, 10).Select(i => Next(dealer)), s => Assert.StartsWith("R", s));
			Assert.Equal(100f, dealer.trackTime);

			// a returning rider starts past the tutorial
			GameGlobals.Instance.GameGlobalTable.GetBool("first_time_user_experience", true).Value = false;
			Assert.StartsWith("W", Next(Dealer()));
		}

		static float BaseSpeed;

		static void About(float expected, float actual) => Assert.InRange(actual, expected - 0.1f, expected + 0.1f);

		/// <summary>A ride without dealt rows; the cruising speed noted.</summary>
		static void StartRide() {
			Ride.Start(obstacles: false);
			World.Do("frames 30");
			BaseSpeed = Ride.Speed;
		}

		/// <summary>Seconds until the boost's wheelie ends, then the bike is let settle.</summary>
		static float SecondsUntilBoostEnds() {
			PlayerControl player = Ride.Player;
			float seconds = Ride.FramesUntil(() => player.currentBikeAnim == "idleWheelyExit", 600, "boost end") / 60f;
			World.StepUntil(() => player.currentBikeAnim == "idle", 60, "bike settled");
			return seconds;
		}

		/// <summary>Two presses of the boost key a second apart; seconds from the first until the boost ends.</summary>
		static float TwoBoostsASecondApart() {
			World.Do("key Space", "frames 58", "key Space");
			return 62 / 60f + SecondsUntilBoostEnds();
		}

		[Fact]
		public void TheSpeedBuildsUpOverTheRide() {
			StartRide();	// the content's config: 120 s toward the maximum speed
			World.Do("frames 1200");
			Assert.True(Ride.Speed > BaseSpeed * 1.2f, "speed " + Ride.Speed + " from " + BaseSpeed);
		}

		[Fact]
		public void CumulativeBoostTimeAddsOntoSpeedUpsAndIsReplacedByASlowDown() {
			StartRide();	// the content's config: boost time is cumulative
			// button boost (2.5 s) onto a running button boost: 5 s
			About(5f, TwoBoostsASecondApart());
			Assert.Equal(2, Ride.Stat("counter_boosters_taken"));

			// a slow-down pad (1.5 s), then the button boost: 4 s from the pad
			Pickup pad = Ride.Place("SlowDownPad", 3f).GetComponent<Pickup>();
			World.StepUntil(() => pad.bConsumed, 60, "slow-down pad");
			World.Do("key Space");
			About(4f, 2 / 60f + SecondsUntilBoostEnds());

			// a slow-down pad during a boost replaces its time: the slow-down ends 1.5 s after the boost began
			World.Do("key Space");
			int frames = 2 + Ride.FramesUntil(() => Ride.Speed > BaseSpeed * 1.2f, 60, "boosting");
			pad = Ride.Place("SlowDownPad", 3f).GetComponent<Pickup>();
			frames += Ride.FramesUntil(() => Ride.Speed < BaseSpeed * 0.9f, 120, "slowing down");
			Assert.True(pad.bConsumed);
			frames += Ride.FramesUntil(() => Ride.Speed > BaseSpeed * 0.99f, 300, "slow-down over");
			About(1.5f, frames / 60f);
			Assert.Equal(4, Ride.Stat("counter_boosters_taken"));
		}

		[Fact]
		public void ASingleBoostRefusesAnotherUnlessRenewed() {
			StartRide();
			GameConfig config = GameGlobals.Instance.activeGameConfig;
			config.boostTimeIsCumulative = false;
			About(2.5f, TwoBoostsASecondApart());
			Assert.Equal(1, Ride.Stat("counter_boosters_taken"));

			config.boostTimeIsRenewed = true;
			About(62 / 60f + 2.5f, TwoBoostsASecondApart());
			Assert.Equal(3, Ride.Stat("counter_boosters_taken"));
		}
	}
}
