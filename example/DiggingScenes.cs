// The host's scenes of the digging game and of saving a scene. Digging: the ground's block groups (dirt, hidden rocks,
// backgrounds), the digger, the avatar with its model prefab (an animator whose Walk clip sends the
// footstep events), the digging sounds and the main camera with its shake, and buttons that dig,
// walk or hit in each direction from the ground's centre, as the digging module would. SaveGame: a
// GameWorldState tagged GameController, saveable and identifiable objects, PossibleParent and an
// ObjectSpawner of the Resources prefab "SpawnedBox", with buttons to change, save, load, spawn and
// clear. Written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using QuateVia.avatar;
using QuateVia.ingame.digging;
using QuateVia.ZalnenorTools.serialization;
using TMPro;
using UnityEngine;

namespace QuateVia.Host
{
	/// <summary>A script whose text is saved with its object (the saveable script data).</summary>
	public class Note : SaveableScript
	{
		public string text = "";
		public override byte[] SerializeBytes() => Encoding.UTF8.GetBytes(text);
		public override void DeserializeBytes(byte[] bytes) => text = Encoding.UTF8.GetString(bytes);
	}

	public static partial class Scenes
	{
		static void Set(object target, Type type, string field, object value) =>
			type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

		static SpriteRenderer SpriteOn(GameObject g, Color color)
		{
			SpriteRenderer r = g.AddComponent<SpriteRenderer>();
			r.color = color;
			return r;
		}

		/// <summary>
		/// Rows 1 to 3 and columns 0 to 3 under Ground, the avatar over row 0, column 1. Each group
		/// has a background and dirt marked to be dug (the module's answers would mark it); rocks
		/// hide in r2c0 and r3c1; r3c2 is a dug cave with no dirt.
		/// </summary>
		static void Digging()
		{
			GameObject camera = new GameObject("MainCamera");
			EngineHost.SetTag(camera, "MainCamera");
			camera.AddComponent<Camera>();
			camera.AddComponent<CameraShake>();
			Transform background = new GameObject("Background").transform;
			GameObject[] backgrounds = { EngineHost.CreateObject("Sky", background), EngineHost.CreateObject("Hills", background) };

			Blocks ground = new GameObject("Ground").AddComponent<Blocks>();
			ground.transform.localPosition = new Vector3(-1, 0, 0);
			Set(ground.Grid, typeof(BlockGrid), "blockSize", new Vector2(1, 1));
			ground.Center = new BlockGrid.Coordinate(0, 1);
			for (int row = 1; row <= 3; row++)
				for (int column = 0; column <= 3; column++)
				{
					Transform group = EngineHost.CreateObject("r" + row + "c" + column, ground.transform).transform;
					group.localPosition = new Vector3(column, -row, 0);
					bool cave = row == 3 && column == 2;
					EngineHost.CreateObject("Background", group).AddComponent<BackgroundBlock>().IsDigged = cave;
					if (cave) continue;
					DiggableBlock dirt = EngineHost.CreateObject("Dirt", group).AddComponent<DiggableBlock>();
					Set(dirt, typeof(SpriteBlock), "spriteRenderer", SpriteOn(dirt.gameObject, new Color(0.6f, 0.4f, 0.2f)));
					if (column != row - 2) continue;
					RockBlock rock = EngineHost.CreateObject("Rock", group).AddComponent<RockBlock>();
					Set(rock, typeof(SpriteBlock), "spriteRenderer", SpriteOn(rock.gameObject, Color.gray));
					rock.IsVisible = false;
				}

			GameObject model = new GameObject("AvatarModel");
			Animator animator = model.AddComponent<Animator>();
			Func<float, string, int, AnimationEvent> step = (t, f, id) => new AnimationEvent { time = t, functionName = f, intParameter = id };
			EngineHost.SetClips(animator, EngineHost.CreateClip("Idle", 1f), EngineHost.CreateClip("Hit", 0.5f),
				EngineHost.CreateClip("DigDirt", 0.5f), EngineHost.CreateClip("DigRock", 0.5f),
				EngineHost.CreateClip("Walk", 0.5f, step(0f, "FootStepBegin", 0), step(0.1f, "FootStep", 0), step(0.2f, "FootStepEnd", 0),
					step(0.25f, "FootStepBegin", 1), step(0.35f, "FootStep", 1), step(0.45f, "FootStepEnd", 1)));
			animator.Play("Idle");
			EngineHost.RegisterPrefab("AvatarModel", model);

			DiggingGameSounds sounds = new GameObject("Sounds").AddComponent<DiggingGameSounds>();
			Fill(sounds);
			Func<string, AudioClip> clip = n => new AudioClip { name = n };
			Bind(sounds, "clankSound", clip("Clank"));
			Bind(sounds, "dirtDiggingSound", clip("DirtDigging"));
			Bind(sounds, "rockDiggingSound", clip("RockDigging"));
			Bind(sounds, "footstepSounds", new[] { clip("Footstep1"), clip("Footstep2") });

			GameObject avatarObject = new GameObject("Avatar");
			DiggingGameAvatar avatar = avatarObject.AddComponent<DiggingGameAvatar>();
			Set(avatar, typeof(PlayerAvatar), "modelPrefab", model);
			Fill(avatar);
			Bind(avatarObject.AddComponent<AvatarFootstepSounds>(), "sounds", sounds);

			BlockDigger digger = new GameObject("Digger").AddComponent<BlockDigger>();
			Bind(digger, "movableObjects", new[] { ground.transform });
			Bind(digger, "backgroundObjects", backgrounds);
			Bind(digger, "ground", ground);
			Bind(digger, "avatar", avatar);
			Bind(digger, "sounds", sounds);

			Transform canvas = UI<Canvas>("Canvas", null).transform;
			foreach (DigStep d in Enum.GetValues(typeof(DigStep)))
			{
				DigStep dir = d;
				Func<Transform> target = () => ground.transform.Find("r" + (ground.Center.row + (dir == DigStep.Down ? 1 : 0))
					+ "c" + (ground.Center.column + (dir == DigStep.Left ? -1 : dir == DigStep.Right ? 1 : 0)));
				Button("Dig" + dir, canvas, () => digger.StartCoroutine(digger.MoveThrough(target(), dir)));
				Button("Walk" + dir, canvas, () => digger.StartCoroutine(digger.Walk(target(), dir)));
				Button("Hit" + dir, canvas, () => digger.StartCoroutine(digger.HitObstacle(target(), dir)));
			}
		}

		/// <summary>
		/// Box (saveable, with a Note typed in NoteInput), Crate with its child Lamp, Barrel
		/// (saveable), Sign (identifiable only) and PossibleParent, with the ids the editor would have
		/// stored. Change moves, turns and grows Box, hides Crate and puts Lamp under Box.
		/// </summary>
		static void SaveGame()
		{
			EngineHost.RegisterPrefab("SpawnedBox", () => new GameObject("SpawnedBox").AddComponent<DynamicMapObject>().gameObject);
			GameObject world = new GameObject("GameWorld");
			EngineHost.SetTag(world, "GameController");
			GameWorldState state = world.AddComponent<GameWorldState>();
			int id = 0;
			Func<string, Transform, bool, Transform> add = (name, parent, saveable) =>
			{
				GameObject g = EngineHost.CreateObject(name, parent);
				IdentifiableMapObject o = saveable ? g.AddComponent<SaveableMapObject>() : g.AddComponent<IdentifiableMapObject>();
				o.sceneObjectID = ++id;
				return g.transform;
			};
			Transform box = add("Box", null, true), crate = add("Crate", null, true), lamp = add("Lamp", crate, true);
			add("Barrel", null, true);
			add("Sign", null, false);
			Transform parent = add("PossibleParent", null, false);
			Note note = box.gameObject.AddComponent<Note>();
			ObjectSpawner spawner = new GameObject("Spawner").AddComponent<ObjectSpawner>();
			spawner.spawnPrefabPath = "SpawnedBox";

			Transform canvas = UI<Canvas>("Canvas", null).transform;
			UI<TMP_InputField>("NoteInput", canvas).onEndEdit.AddListener(text => note.text = text);
			Button("ChangeButton", canvas, () =>
			{
				box.localPosition = new Vector3(2, 1, 0);
				box.localEulerAngles = new Vector3(0, 0, 90);
				box.localScale = new Vector3(2, 2, 2);
				crate.gameObject.SetActive(false);
				lamp.SetParent(box, false);
			});
			Button("SaveButton", canvas, state.SaveState, state.SaveContent);
			Button("LoadButton", canvas, state.LoadState, state.LoadContent);
			Button("SpawnButton", canvas, spawner.Spawn);
			Button("ClearButton", canvas, () =>
			{
				List<DynamicMapObject> spawned = new List<DynamicMapObject>();
				parent.GetComponentsInChildren(spawned);
				foreach (DynamicMapObject o in spawned) UnityEngine.Object.Destroy(o.gameObject);
			});
		}

		static string V(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z);

		/// <summary>How show prints the components of these scenes, or null for the usual text.</summary>
		public static string DescribeDiggingAndSaving(Component c)
		{
			switch (c)
			{
				case Blocks x: return "Blocks, centre row " + x.Center.row + " column " + x.Center.column + ", at " + V(x.transform.position);
				case BackgroundBlock x: return x.IsDigged ? "BackgroundBlock, dug" : "BackgroundBlock";
				case DiggableBlock x: return x.GetType().Name + (x.IsDigged ? ", dug" : "");
				case SpriteRenderer x: return string.Format(CultureInfo.InvariantCulture, "sprite {0}, colour {1:0.##} {2:0.##} {3:0.##} alpha {4:0.##}, at {5}, scale {6}",
					x.enabled ? "shown" : "hidden", x.color.r, x.color.g, x.color.b, x.color.a, V(x.transform.localPosition), V(x.transform.localScale));
				case Animator x: return "animator state " + EngineHost.AnimatorState(x) + ", scale " + V(x.transform.localScale);
				case CameraShake x: return "CameraShake" + (x.IsShaking ? ", shaking" : "") + ", at " + V(x.transform.localPosition);
				case AudioSource x when x.clip != null || EngineHost.OneShots(x).Count > 0:
					IList<AudioClip> shots = EngineHost.OneShots(x);
					return "audio " + (x.isPlaying ? "playing " + x.clip.name + (x.loop ? " (loop)" : "") : "not playing")
						+ (shots.Count > 0 ? ", " + shots.Count + " one-shots, last " + shots[shots.Count - 1].name : "");
				case GameWorldState x: return "GameWorldState, scene " + x.SceneName + ", " + x.sceneObjects.Count + " ids";
				case IdentifiableMapObject x: return x.GetType().Name + " #" + x.sceneObjectID + (x is SaveableMapObject
					? ", at " + V(x.transform.localPosition) + ", angles " + V(x.transform.localEulerAngles) + ", scale " + V(x.transform.localScale) : "");
				case Note x: return "Note \"" + x.text + "\"";
				default: return null;
			}
		}
	}
}
