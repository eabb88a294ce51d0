/*
 * Exercises the runtime serializer on a level holding Unity components. A prefab-backed behaviour
 * is rebuilt under a given root with its transform, layer and fields, and its after-load callback
 * runs. A singleton behaviour is resolved back to the existing instance. Further tests cover the
 * marked serializer filling a supplied instance, a FullSerializer direct converter that stores
 * objects by id and looks them up on load, and a polymorphic list keeping its element types.
 */
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;
using Xunit;

public class SerializerTests
{
	[PSSerializable] // no argument, as Area: created again like Instantiate
	public class Crate : MonoBehaviour
	{
		/// <summary>
		/// `count` and `labels` are written to JSON; `restored` is not.
		/// </summary>
		[PSSerialize] public int count;
		[PSSerialize] public List<string> labels;
		public bool restored;
		/// <summary>
		/// Runs after deserialization, so `restored` shows the callback fired.
		/// </summary>
		[PSOnSerialized] void OnRestored() { restored = true; }
	}

	/// <summary>
	/// The singleton mode resolves the instance back by its path rather than recreating it.
	/// </summary>
	[PSSerializable(PSSerializationMode.Singleton)]
	public class Boss : MonoBehaviour
	{
		[PSSerialize] public float level;
	}

	/// <summary>
	/// A plain holder class whose component references drive what gets serialized.
	/// </summary>
	public class Level { public List<Crate> crates; public Boss boss; }

	public SerializerTests() { Scene.Reset(); }

	[Fact]
	public void ASerializableBehaviourComesBackUnderTheRootFromItsPrefab()
	{
		var root = new GameObject("Root");
		var shelf = new GameObject("Shelf");
		shelf.transform.SetParent(root.transform);
		var prefab = new GameObject("CratePrefab");
		// Layer 7 is set only on the prefab; the restored crate shows it, so the crate is built
		// from the prefab.
		prefab.layer = 7;
		prefab.AddComponent<Crate>();
		// The prefab is inactive, yet the restored object is active.
		prefab.SetActive(false);
		PSRuntimeSerializerHelper.RegisterPrefab(typeof(Crate), prefab);

		var crate = new GameObject("Crate 1").AddComponent<Crate>();
		crate.transform.SetParent(shelf.transform);
		crate.transform.position = new Vector3(1, 2, 3);
		crate.transform.rotation = Quaternion.Euler(0, 90, 0);
		crate.transform.localScale = new Vector3(2, 2, 2);
		crate.count = 4;
		crate.labels = new List<string> { "ammo", "smoke" };
		string json = PSRuntimeSerializerHelper.Serialize(new Level { crates = new List<Crate> { crate } }, root.transform);
		// The crate is destroyed, so the result must be created anew.
		Object.DestroyImmediate(crate.gameObject);

		// Deserializing places the crate back under Shelf inside the given root.
		var back = PSRuntimeSerializerHelper.Deserialize<Level>(json, root.transform).crates[0];
		Assert.Equal("Crate 1", back.gameObject.name);
		Assert.Same(shelf.transform, back.transform.parent);
		Assert.Equal(7, back.gameObject.layer);
		Assert.True(back.gameObject.activeSelf);
		Assert.Equal(new Vector3(1, 2, 3), back.transform.position);
		// Quaternions are compared with Unity's `==`, which tolerates small rounding.
		Assert.True(Quaternion.Euler(0, 90, 0) == back.transform.rotation);
		Assert.Equal(new Vector3(2, 2, 2), back.transform.localScale);
		Assert.Equal(4, back.count);
		Assert.Equal(new[] { "ammo", "smoke" }, back.labels);
		Assert.True(back.restored);
	}

	[Fact]
	public void ASingletonBehaviourIsFoundAgainByItsPath()
	{
		var managers = new GameObject("Managers");
		var boss = new GameObject("Boss").AddComponent<Boss>();
		boss.transform.SetParent(managers.transform);
		boss.level = 3;
		// No root is given here, so the boss is found by its path in the scene.
		string json = PSRuntimeSerializerHelper.Serialize(new Level { boss = boss });
		boss.level = 0;

		// Deserializing writes the saved level of 3 back onto the same instance.
		var back = PSRuntimeSerializerHelper.Deserialize<Level>(json);
		Assert.Same(boss, back.boss);
		Assert.Equal(3f, boss.level);
	}

	[Marked]
	public class Settings
	{
		[Marked] public int volume;
		[Marked] public string nick;
		/// <summary>
		/// Not marked, so it is neither written nor overwritten.
		/// </summary>
		public int local;
	}

	[Fact]
	public void AMarkedClassDeserializesIntoTheInstanceHandedIn()
	{
		string json = MarkedSerializerHelper.Serialize(new Settings { volume = 8, nick = "ace", local = 1 });
		var target = new Settings { local = 5 };

		Assert.Same(target, MarkedSerializerHelper.Deserialize<Settings>(json, target));
		Assert.Equal(8, target.volume);
		Assert.Equal("ace", target.nick);
		// The unmarked field keeps the 5 it held before.
		Assert.Equal(5, target.local);
	}

	public class Gun { public string id; public int price; }
	public class Loadout { public List<Gun> guns; public Gun main; }
	static readonly Dictionary<string, Gun> armory = new Dictionary<string, Gun> { { "ak47", new Gun { id = "ak47", price = 2700 } }, { "deagle", new Gun { id = "deagle", price = 700 } } };

	// Writes a gun by its id and reads it back from the armory, as WeaponConverter does with StaticData.
	class GunConverter : fsDirectConverter
	{
		public override System.Type ModelType { get { return typeof(Gun); } }
		/// <summary>
		/// The instance created here is replaced by the armory entry in `TryDeserialize`.
		/// </summary>
		public override object CreateInstance(fsData data, System.Type storageType) { return new Gun(); }
		public override fsResult TrySerialize(object instance, out fsData serialized, System.Type storageType)
		{
			serialized = new fsData(((Gun)instance).id);
			return fsResult.Success;
		}
		public override fsResult TryDeserialize(fsData data, ref object instance, System.Type storageType)
		{
			// Anything other than a string id fails.
			if (!data.IsString) return fsResult.Fail("Expected a gun id in " + data);
			Gun gun;
			// An unknown id leaves null and fails with its name.
			instance = armory.TryGetValue(data.AsString, out gun) ? gun : null;
			return gun != null ? fsResult.Success : fsResult.Fail("No gun " + data.AsString);
		}
	}

	[Fact]
	public void ADirectConverterStoresAnObjectByItsId()
	{
		var serializer = new fsSerializer();
		serializer.AddConverter(new GunConverter());
		fsData data;
		serializer.TrySerialize(new Loadout { guns = new List<Gun> { armory["ak47"], armory["deagle"] }, main = armory["deagle"] }, out data).AssertSuccessWithoutWarnings();
		string json = fsJsonPrinter.CompressedJson(data);
		// Each gun, including the shared deagle, is written as its id string.
		Assert.Equal("{\"guns\":[\"ak47\",\"deagle\"],\"main\":\"deagle\"}", json);

		Loadout back = null;
		serializer.TryDeserialize(fsJsonParser.Parse(json), ref back).AssertSuccessWithoutWarnings();
		// Loading yields the armory's own objects, not copies.
		Assert.Same(armory["ak47"], back.guns[0]);
		Assert.Same(armory["deagle"], back.guns[1]);
		Assert.Same(armory["deagle"], back.main);
	}

	public abstract class Step { public int at; }
	public class Hold : Step { public float seconds; }
	public class Shoot : Step { public string target; }
	public class Plan { public List<Step> steps = new List<Step>(); }

	[Fact]
	public void APolymorphicListKeepsItsElementTypes()
	{
		// Both elements sit in a `List<Step>` of the abstract type.
		var plan = new Plan { steps = { new Hold { at = 1, seconds = 2.5f }, new Shoot { at = 2, target = "T 3" } } };

		var back = fsSerializerHelper.Deserialize<Plan>(fsSerializerHelper.Serialize(plan));
		// The concrete types survive the round trip, along with the fields of both base and
		// subclass.
		var hold = Assert.IsType<Hold>(back.steps[0]);
		var shoot = Assert.IsType<Shoot>(back.steps[1]);
		Assert.Equal(1, hold.at);
		Assert.Equal(2.5f, hold.seconds);
		Assert.Equal(2, shoot.at);
		Assert.Equal("T 3", shoot.target);
	}
}
