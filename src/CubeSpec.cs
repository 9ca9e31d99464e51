/*
 * Describes a cube kind by its resource id, name and description keys, and skill, and keeps a
 * lookup table of the kinds keyed by resource id. The copy constructor builds a separate CubeSpec
 * holding the same four values, so changing the copy leaves the table entry as it was.
 */
using System.Collections.Generic;

public class CubeSpec
{
	public string resId;
	public string name;
	public string desc;
	public CubeSkill skill;

	public CubeSpec (string resId, string name, string desc, CubeSkill skill)
	{
		this.name = name;
		this.desc = desc;
		this.skill = skill;
		this.resId = resId;
	}

	public CubeSpec (CubeSpec other)
	{
		name = other.name;
		desc = other.desc;
		skill = other.skill;
		resId = other.resId;
	}

	/// <summary>
	/// Each key equals its entry's resId, and name and desc follow the pattern id_name and id_desc.
	/// The table is a public static, writable field, so an entry added or replaced at runtime
	/// affects every later lookup. Box is the only entry whose skill is CubeSkill.None.
	/// </summary>
	public static Dictionary<string, CubeSpec> table = new Dictionary<string, CubeSpec>() {
		{ "box", new CubeSpec ("box", "box_name", "box_desc", CubeSkill.None) },
		{ "castle", new CubeSpec ("castle", "castle_name", "castle_desc", CubeSkill.Shooter) },
		{ "cat", new CubeSpec ("cat", "cat_name", "cat_desc", CubeSkill.Quantum) },
		{ "chicken", new CubeSpec ("chicken", "chicken_name", "chicken_desc", CubeSkill.Herbivore) },
		{ "ghost", new CubeSpec ("ghost", "ghost_name", "ghost_desc", CubeSkill.Ghost) },
		{ "gou01", new CubeSpec ("gou01", "gou01_name", "gou01_desc", CubeSkill.Twins) },
		{ "turtle", new CubeSpec ("turtle", "turtle_name", "turtle_desc", CubeSkill.BeeStomper) },
		{ "penguin", new CubeSpec ("penguin", "penguin_name", "penguin_desc", CubeSkill.GoldCollector) },
		{ "alien", new CubeSpec ("alien", "alien_name", "alien_desc", CubeSkill.TimeWarp) },
		{ "princess", new CubeSpec ("princess", "princess_name", "princess_desc", CubeSkill.FrogToGold) },
		{ "panzer", new CubeSpec ("panzer", "panzer_name", "panzer_desc", CubeSkill.TreeStomper) },
		{ "treant", new CubeSpec ("treant", "treant_name", "treant_desc", CubeSkill.PlantTrees) },
		{ "lion", new CubeSpec ("lion", "lion_name", "lion_desc", CubeSkill.DyingScream) },
		{ "owl", new CubeSpec ("owl", "owl_name", "owl_desc", CubeSkill.FastMover) },
		{ "knight", new CubeSpec ("knight", "knight_name", "knight_desc", CubeSkill.BulletBouncer) },
		{ "bronman", new CubeSpec ("bronman", "bronman_name", "bronman_desc", CubeSkill.FistShooter) },
		{ "godzilla", new CubeSpec ("godzilla", "godzilla_name", "godzilla_desc", CubeSkill.NailStomper) },
		{ "beaver", new CubeSpec ("beaver", "beaver_name", "beaver_desc", CubeSkill.BridgeBuilder) },
	};
}
