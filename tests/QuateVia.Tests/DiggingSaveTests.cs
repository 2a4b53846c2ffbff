/*
 * Drives the Digging and SaveGame scenes through host commands, with a fresh host run for each
 * scene, then reads engine objects, audio, animator states and recorded exceptions to check the
 * results. The digging tests follow the ground's centre block, which moves so that its position is
 * minus the column and plus the row: r2c1 sits at (-1, 2, 0). The save tests save a scene, append
 * to or overwrite the content file by hand, then reopen the host and load. They check what comes
 * back and the file's record layout of id, type byte, length and payload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuateVia.Host;
using QuateVia.ingame.digging;
using QuateVia.ZalnenorTools.serialization;
using UnityEngine;
using Xunit;

namespace QuateVia.Tests
{
	/// <summary>The digging game and saving a scene through the host's Digging and SaveGame scenes.</summary>
	[Collection("Engine")]
	public class DiggingSaveTests : EngineTest
	{

		/// <summary>
		/// The content file that the SaveGame scene's save button writes in the test's data folder;
		/// the tests below append to it and overwrite it directly.
		/// </summary>
		private string ContentFile => Path.Combine(dataFolder, "scenes", "SavedScene_content_SaveGame.save");

		/// <summary>A fresh run of the host, then the scene.</summary>
		private void Open(string scene)
		{
			StartHost(new HostOptions());
			Run("scene " + scene);
		}

		/// <summary>
		/// Looks for an exception the engine recorded, by its exact message, for refusals that
		/// throw rather than log an error.
		/// </summary>
		private static bool Thrown(string message) => EngineHost.Exceptions.Exists(e => e.Message == message);

		/// <summary>
		/// Checks both the block grid's centre cell and where the ground has been moved; x is minus
		/// the column and y is the row, so (2, 2) gives (-2, 2, 0).
		/// </summary>
		private static void AssertCentre(int row, int column, Vector3 ground)
		{
			Blocks blocks = Get<Blocks>("Ground");
			Assert.Equal((row, column), (blocks.Center.row, blocks.Center.column));
			Assert.Equal(ground, blocks.transform.position);
		}

		[Fact]
		public void DiggingMovesTheGroundDigsDirtAndRockAndRefusesWallsDownwardWalksAndASecondDig()
		{
			Open("Digging");
			// The second click comes one second into the first dig, so it is refused with a logged
			// error rather than queued.
			Run("click Canvas/DigDown", "wait 1", "click Canvas/DigDown");
			Assert.Contains("Error: Already digging!", EngineHost.Errors);
			Assert.Equal("DirtDigging", Get<AudioSource>("Sounds/diggingSource").clip.name);
			Assert.Equal("DigDirt", EngineHost.AnimatorState(Get<Animator>("Avatar/AvatarModel(Clone)")));
			// Midway through the dig the dirt block is shrinking in height, so the check uses a
			// range instead of an exact scale.
			Assert.InRange(Get<DiggableBlock>("Ground/r1c1/Dirt").transform.localScale.y, 0.3f, 0.7f);
			Run("wait 1.1");
			AssertCentre(1, 1, new Vector3(-1, 1, 0));
			Assert.False(Get<SpriteRenderer>("Ground/r1c1/Dirt").enabled);
			Assert.False(Get<AudioSource>("Sounds/diggingSource").isPlaying);
			Assert.True(Commands.Find("Background/Sky").activeSelf);
			// Digging down to row 2 takes the sky out of view.
			Run("click Canvas/DigDown", "wait 2.2");
			Assert.False(Commands.Find("Background/Sky").activeSelf);

			Assert.False(Get<SpriteRenderer>("Ground/r2c0/Rock").enabled);
			// Hitting left shows the rock before any dig, shakes the camera and plays the clank as
			// a one-shot.
			Run("click Canvas/HitLeft");
			Assert.True(Get<SpriteRenderer>("Ground/r2c0/Rock").enabled);
			Assert.True(Get<CameraShake>("MainCamera").IsShaking);
			Assert.Equal("Clank", EngineHost.OneShots(Get<AudioSource>("Sounds/effectSource"))[0].name);
			Run("wait 0.6", "click Canvas/DigLeft", "wait 1");
			// After the shake the camera is back at its rest position, and the dig sound and
			// animation now follow rock instead of dirt.
			Assert.Equal(Vector3.zero, Get<CameraShake>("MainCamera").transform.localPosition);
			Assert.Equal("RockDigging", Get<AudioSource>("Sounds/diggingSource").clip.name);
			Assert.Equal("DigRock", EngineHost.AnimatorState(Get<Animator>("Avatar/AvatarModel(Clone)")));
			Run("wait 1.1");
			AssertCentre(2, 0, new Vector3(0, 2, 0));

			Run("click Canvas/WalkRight", "wait 1.1");
			AssertCentre(2, 1, new Vector3(-1, 2, 0));
			// Walking right from (2, 2) runs into a wall, and walking down is refused; both throw,
			// and the centre stays at (2, 2).
			Run("click Canvas/DigRight", "wait 2.2", "click Canvas/WalkRight", "wait 0.1", "click Canvas/WalkDown");
			Assert.True(Thrown("Unable to walk through a wall!"));
			Assert.True(Thrown("Cannot walk downwards!"));
			AssertCentre(2, 2, new Vector3(-2, 2, 0));
			// A group already dug is walked through, not dug again.
			Run("click Canvas/DigLeft", "wait 1.1");
			AssertCentre(2, 1, new Vector3(-1, 2, 0));
		}

		[Fact]
		public void FootstepsMoveOntoTheModelAndEachStepStartPlaysItsSound()
		{
			Open("Digging");
			// The footstep component sits on the spawned avatar model, not on the Avatar object
			// itself.
			Assert.Null(Get<AvatarFootstepSounds>("Avatar"));
			Assert.NotNull(Get<AvatarFootstepSounds>("Avatar/AvatarModel(Clone)"));
			Run("click Canvas/DigDown", "wait 2.2", "click Canvas/DigLeft", "wait 2.2", "click Canvas/WalkRight", "wait 1.1");
			List<string> shots = new List<AudioClip>(EngineHost.OneShots(Get<AudioSource>("Sounds/effectSource"))).ConvertAll(c => c.name);
			// Two digs and one walk give four one-shots that alternate between the two clips, with
			// nothing else on the effect source.
			Assert.Equal(new[] { "Footstep1", "Footstep2", "Footstep1", "Footstep2" }, shots);
		}

		[Fact]
		public void InvertedMovingShiftsTheGroundTheOtherWay()
		{
			Open("Digging");
			// With invertMoving set, the ground's y goes the other way: the same dig to (1, 1)
			// leaves the ground at (-1, -1, 0) instead of (-1, 1, 0).
			Scenes.Bind(Get<BlockDigger>("Digger"), "invertMoving", true);
			Run("click Canvas/DigDown", "wait 2.2");
			AssertCentre(1, 1, new Vector3(-1, -1, 0));
		}

		[Fact]
		public void ASavedSceneLoadsInAFreshRunAndKeepsDeletionsAndReportsDamagedData()
		{
			Open("SaveGame");
			Run("type Canvas/NoteInput buy milk", "click Canvas/ChangeButton", "click Canvas/SpawnButton", "click Canvas/SaveButton");
			// Kept so the test can check that the spawned box gets the same scene object id back
			// after loading in a fresh run.
			int spawned = Get<DynamicMapObject>("PossibleParent/SpawnedBox(Clone)").sceneObjectID;
			// Adds a few bytes after the saved records; the load below still restores every saved
			// object.
			File.AppendAllText(ContentFile, "\u0004\0\0\0\u0002");

			Open("SaveGame");
			Run("click Canvas/LoadButton");
			Assert.Equal("SaveGame", Get<GameWorldState>("GameWorld").SceneName);
			Transform box = Commands.Find("Box").transform;
			Assert.Equal((new Vector3(2, 1, 0), 90f, new Vector3(2, 2, 2)), (box.localPosition, box.localEulerAngles.z, box.localScale));
			Assert.Equal("buy milk", box.GetComponent<Note>().text);
			Assert.False(Commands.Find("Crate").activeSelf);
			Assert.Equal(box, Commands.Find("Box/Lamp").transform.parent);
			Assert.Equal(spawned, Get<DynamicMapObject>("PossibleParent/SpawnedBox(Clone)").sceneObjectID);
			// The Barrel stays gone after loading, so its deletion was saved; the check is
			// repeated after another save and load.
			Assert.Null(Commands.Find("Barrel"));
			Run("click Canvas/SaveButton");

			Open("SaveGame");
			Run("click Canvas/LoadButton");
			Assert.Null(Commands.Find("Barrel"));
			// The file saved from the loaded scene loads again with no exceptions.
			Assert.Empty(EngineHost.Exceptions);

			// Replaces the whole content file with a short byte array; loading it throws with the
			// message asserted below.
			File.WriteAllBytes(ContentFile, new byte[] { 1, 0, 0, 0, 1, 0, 0, 0, 0 });
			Run("click Canvas/LoadButton");
			Assert.True(Thrown("Invalid data length"));
		}

		[Fact]
		public void RecordsAreIdTypeLengthPayloadWithoutIdentifiablesOrDestroyedDynamicObjects()
		{
			Open("SaveGame");
			Run("click Canvas/SpawnButton", "click Canvas/ClearButton", "click Canvas/SaveButton");
			// Six objects are tracked in the world state, yet only four records reach the file;
			// the test's name says identifiables and destroyed dynamic objects are left out.
			Assert.Equal(6, Get<GameWorldState>("GameWorld").sceneObjects.Count);
			List<int> ids = new List<int>();
			// Reads the file record by record until the stream ends: a 4-byte id, a type byte, a
			// 4-byte length, then that many payload bytes, which are skipped.
			using (BinaryReader r = new BinaryReader(File.OpenRead(ContentFile)))
				while (r.BaseStream.Position < r.BaseStream.Length)
				{
					ids.Add(r.ReadInt32());
					Assert.Equal(MapObjectType.Saveable, (MapObjectType)r.ReadByte());
					r.ReadBytes(r.ReadInt32());
				}
			// The ids come out as 1 to 4, in that order.
			Assert.Equal(new[] { 1, 2, 3, 4 }, ids);
		}

		[Fact]
		public void ParentsAreAppliedAfterAllRecordsSoAChildMayComeFirst()
		{
			Open("SaveGame");
			Run("click Canvas/SpawnButton", "click Canvas/SpawnButton");
			// The first spawned box becomes a child of the second, and after loading it must be
			// found under the second, so parenting cannot depend on the parent's record being read
			// first.
			Transform child = Commands.Find("PossibleParent/SpawnedBox(Clone)[0]").transform;
			Transform parent = Commands.Find("PossibleParent/SpawnedBox(Clone)[1]").transform;
			child.SetParent(parent, false);
			int childId = child.GetComponent<DynamicMapObject>().sceneObjectID;
			Run("click Canvas/SaveButton");

			Open("SaveGame");
			Run("click Canvas/LoadButton");
			Assert.Equal(childId, Get<DynamicMapObject>("PossibleParent/SpawnedBox(Clone)/SpawnedBox(Clone)").sceneObjectID);
		}
	}
}
