/// <summary>
/// What a map cell holds. The map reads and writes these on its cells; Map.CreateTileFromCell
/// builds the tile object for each.
/// </summary>
public enum TileType {
    FLOOR,
    HOLE,
    FLOWER,
    SHOOTER_FLOWER,
    NAIL_BOARD,
    NAIL_BOARD_CRUSHED,
    TREE,
    TRUNK,
    CHEST,
    KEY,
    FLOAT_LOG,
    LOTUS_LEAF,
    BOOSTER_AXE,
    BOOSTER_LOG,
    UNSTABLE_FLOOR,
    UNSTABLE_FLOOR_SHAKING,
    EMPTY
}

public enum MapDir {
    None,
    North,
    South,
    West,
    East
}

public enum CubeSkill {
    None,
    Shooter,
    Quantum,
    Herbivore,
    Ghost,
    Twins,
    BeeStomper,
    GoldCollector,
    TimeWarp,
    FrogToGold,
    TreeStomper,
    PlantTrees,
    DyingScream,
    FastMover,
    BulletBouncer,
    FistShooter,
    NailStomper,
    BridgeBuilder,
    LargePickupRadius
}

public enum BoosterType {
    Axe,
    Bridge
}
