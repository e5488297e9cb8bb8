/*
 * Registers with Host one builder per scene name; when run, a builder creates that level's objects
 * in code. The title scenes get only Stage, while the play scenes get Arena with a floor, a death
 * zone and robots, then orbs, a goal or the sandbox's level objects. The challenge and battle
 * builders are generated from the database, so MakeAssets must run before RegisterLevels. The
 * co-op and sandbox names are written out here and must match their sceneName entries.
 */
using UnityEngine;

/// <summary>
/// The level builders: what the engine's scene files would hold for each level the game loads.
/// </summary>
public static partial class ExampleHost
{
	static void RegisterLevels()
	{
		Host.RegisterLevel("Logo", () =>
		{
			// Only the Logo builder instantiates globalPrefab. The copy is renamed to drop Unity's
			// "(Clone)" suffix.
			Object.Instantiate(globalPrefab).name = "Global";
			Obj("Logo", null, Vector3.zero).AddComponent<Logo>().spriteTransform = Rend("Sprite", null, Vector3.forward * 5f).transform;
		});
		Host.RegisterLevel("Title", () => Stage(MenuGroupName.Title));
		Host.RegisterLevel("Title 2", () => Stage(MenuGroupName.Title));
		foreach (ChallengeData c in database.challengeDatas)
		{
			// Worked out outside the lambda and captured per loop pass. Only "Challenge2" gets a
			// goal that requires orbs.
			bool orbsRequired = c.sceneName == "Challenge2";
			Host.RegisterLevel(c.sceneName, () =>
			{
				Arena(MenuGroupName.ChallengeIntro, 1);
				Goal(orbsRequired);
			});
		}
		foreach (BattleData b in database.battleDatas)
		{
			// Only the type is copied and captured, not the BattleData.
			BattleData.Type type = b.type;
			Host.RegisterLevel(b.sceneName, () =>
			{
				Arena(MenuGroupName.Builder, 2);
				if (type == BattleData.Type.Orbs)
				{
					Orbs(5);
				}
			});
		}
		// Registered by its literal name, not taken from coopDatas.
		Host.RegisterLevel("Coop1", () =>
		{
			Arena(MenuGroupName.Builder, 2);
			Goal(false);
		});
		Host.RegisterLevel("Sandbox", () =>
		{
			Arena(MenuGroupName.ChallengeIntro, 1);
			LevelObjects();
		});
	}

	static void Stage(MenuGroupName first)
	{
		// Every level built in this file gets a Test object and an InitScene given the first menu
		// group.
		Obj("Test", null, Vector3.zero).AddComponent<Test>();
		Obj("InitScene", null, Vector3.zero).AddComponent<InitScene>().menuGroupName = first;
	}

	/// <summary>
	/// A floor, a death zone below it and one robot per player at its start; two players also get
	/// the Battle object that starts both builders.
	/// </summary>
	static void Arena(MenuGroupName first, int players)
	{
		Stage(first);
		// The 1-high floor is centred at y = -0.5, so its top is at y = 0.
		Box("Floor", null, Vector3.down * 0.5f, new Vector3(60f, 1f, 60f), "Obstruction");
		// A 200 x 200 trigger 10 units down, wider than the 60 x 60 floor, so anything that falls
		// off any edge reaches it.
		Box("DeathZone", null, Vector3.down * 10f, new Vector3(200f, 2f, 200f), "Default", true).AddComponent<DeathZone>();
		for (int i = 0; i < players; i++)
		{
			// One player starts at x = 0; two players start at x = -4 and 4. Both stand at y =
			// 0.5, and their names count from "Robot1".
			Robot robot = (Robot)Object.Instantiate(robotPrefab, new Vector3(players == 1 ? 0 : 8f * i - 4f, 0.5f, 0), Quaternion.identity);
			robot.index = i;
			robot.gameObject.name = "Robot" + (i + 1);
		}
		if (players == 2)
		{
			Obj("Battle", null, Vector3.zero).AddComponent<Battle>();
		}
	}

	static void Orbs(int count)
	{
		for (int i = 0; i < count; i++)
		{
			// Three columns at x = -4, 0 and 4 with rows 3 apart from z = 6. Five orbs fill the
			// first row and two places of the row at z = 9.
			GameObject go = Obj("Orb" + (i + 1), null, new Vector3(4f * (i % 3) - 4f, 0.75f, 6f + 3f * (i / 3)));
			SphereCollider sphere = go.AddComponent<SphereCollider>();
			sphere.isTrigger = true;
			go.AddComponent<Orb>().model = Rend("Model", go.transform, Vector3.zero).transform;
		}
	}

	static void Goal(bool orbsRequired)
	{
		Orbs(3);
		// Every goal level places three orbs first. The goal's 2-high trigger is centred at y = 1,
		// so it rests on the floor at z = 14, past the orb row.
		Goal goal = Box("Goal", null, new Vector3(0, 1f, 14f), new Vector3(4f, 2f, 2f), "Default", true).AddComponent<Goal>();
		goal.orbsRequired = orbsRequired;
	}

	/// <summary>
	/// One of each level object script, out of the builder's way.
	/// </summary>
	static void LevelObjects()
	{
		Material off = Mat("SwitchOff"), on = Mat("SwitchOn");
		GameObject door = Box("Door", null, new Vector3(8f, 1f, 8f), new Vector3(2f, 2f, 0.25f), "Obstruction");
		door.AddComponent<Door>();
		GameObject pad = Box("Switch", null, new Vector3(8f, 0.1f, 5f), new Vector3(1f, 0.2f, 1f), "Default", true);
		// The switch is given the door as its target, plus the pad's renderer and two materials.
		Switch sw = pad.AddComponent<Switch>();
		sw.target = door;
		sw.model = Rend("Model", pad.transform, Vector3.zero).gameObject;
		sw.rendererBase = pad.GetComponent<Renderer>();
		sw.materialOff = off;
		sw.materialOn = on;
		Box("DisappearingBlock", null, new Vector3(-8f, 0.25f, 5f), new Vector3(1f, 0.5f, 1f), "Obstruction").AddComponent<DisappearingBlock>().delay = 0.5f;
		Box("LauncherPad", null, new Vector3(-8f, 0.05f, 9f), new Vector3(2f, 0.1f, 2f), "Obstruction").AddComponent<LauncherPad>();
		Box("Jump", null, new Vector3(-4f, 0.25f, 9f), new Vector3(1f, 0.5f, 1f), "Default", true).AddComponent<Jump>();
		Box("Lift", null, new Vector3(4f, 2f, 9f), new Vector3(2f, 4f, 2f), "Default", true).AddComponent<Lift>();
		GameObject push = Box("PushObject", null, new Vector3(0, 0.5f, 12f), Vector3.one, "Obstruction");
		push.AddComponent<Rigidbody>();
		PushObject pushObject = push.AddComponent<PushObject>();
		pushObject.sfxLightHit = "pushLight";
		// These names appear in the SFX clip list built by MakeAssets.
		pushObject.sfxHeavyHit = "pushHeavy";
		push.AddComponent<Entity>();
		Rend("Figure8", null, new Vector3(0, 8f, 20f)).gameObject.AddComponent<Figure8>();
		Spin spin = Box("Spin", null, new Vector3(-12f, 1f, 0), new Vector3(3f, 0.25f, 0.25f), "Obstruction").AddComponent<Spin>();
		spin.axis = Vector3.up;
		spin.speed = 90f;
		Box("SineSpin", null, new Vector3(12f, 1f, 0), new Vector3(3f, 0.25f, 0.25f), "Obstruction").AddComponent<SineSpin>();
		GameObject target = Box("Target", null, new Vector3(0, 3f, 20f), new Vector3(1f, 1f, 0.2f), "Default", true);
		target.AddComponent<Target>().hitEffect = Obj("HitEffect", target.transform, Vector3.zero).AddComponent<ParticleSystem>();
		Box("TargetTrigger", null, new Vector3(0, 3f, 18f), new Vector3(2f, 2f, 0.2f), "Default", true).AddComponent<TriggerPass>().target = target;
		// Given the crate prefab made by MakeAssets.
		Box("LevelVolume", null, new Vector3(6f, 3f, 14f), Vector3.one, "Default", true).AddComponent<LevelVolume>().prefab = cratePrefab.transform;
		AnimateTexture anim = Rend("Screen", null, new Vector3(-6f, 2f, 16f)).gameObject.AddComponent<AnimateTexture>();
		anim.frames = new[] { new AnimatedTextureFrame { texture = new Texture2D(2, 2, TextureFormat.RGB24, false), time = 0.5f }, new AnimatedTextureFrame { texture = new Texture2D(2, 2, TextureFormat.RGB24, false), time = 0.5f } };
		GameObject combined = Rend("Combined", null, new Vector3(10f, 0, 16f)).gameObject;
		// CombineMeshes is added last, once the parent's MeshFilter and both children's meshes
		// exist.
		combined.AddComponent<MeshFilter>().mesh = new Mesh();
		for (int i = 0; i < 2; i++)
		{
			Rend("Block" + i, combined.transform, Vector3.right * i).gameObject.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { Vector3.zero } };
		}
		combined.AddComponent<CombineMeshes>();
		// A flat trigger on the floor south of the start, with a Damage of 20.
		Box("Lava", null, new Vector3(4f, 0.05f, -8f), new Vector3(2f, 0.1f, 2f), "Default", true).AddComponent<TriggerDamage>().damage = new Damage(20f);
	}
}
