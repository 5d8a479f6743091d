// Stands in for PlayScene and the entity and hero prefabs that the editor assigned (blank placeholders).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public static partial class Scenes
{
    // The modules on the MyGameBehaviour object, which MyGame.awake gathers.
    static readonly Type[] gameModules = {
        typeof(RuleModule), typeof(BuffModule), typeof(MapModule), typeof(MapLevel), typeof(BattleModule), typeof(MyWorld),
        typeof(EntityFactory), typeof(StoreModule), typeof(MedalModule), typeof(PathFindingModule), typeof(EntityBornModule),
        typeof(PrepareModule), typeof(FootprintModule), typeof(CastTargetSelector), typeof(TutorLevel), typeof(SelectModule),
        typeof(IconDragModule), typeof(ItemModule), typeof(ItemUsageModule), typeof(ViewModule), typeof(CompassModule),
        typeof(ShadowMaskModule)
    };

    // Every entity kind the data names, with the entity and view components the code gets from its prefab.
    static readonly (string kinds, Type[] types)[] entityKinds = {
        ("player", new[] { typeof(Robot), typeof(PlayerView), typeof(Rigidbody2D), typeof(CircleCollider2D) }),
        ("bullet", new[] { typeof(Bullet), typeof(BulletView), typeof(Rigidbody2D), typeof(CircleCollider2D) }),
        ("storageBox", new[] { typeof(StorageBox), typeof(NormalObjectView), typeof(BoxCollider2D) }),
        ("jellyFish mouse mouseGold", new[] { typeof(Jellyfish), typeof(JellyfishView), typeof(Rigidbody2D), typeof(CircleCollider2D) }),
        ("stageDoor", new[] { typeof(Door), typeof(DoorView) }),
        ("teleport_forest teleport_ice teleport_rock teleport_last", new[] { typeof(TeleportBackShop) }),
        ("dummyTip_ReadLineR", new[] { typeof(DummyTip) }),
        ("teleportDoorPos", new[] { typeof(Lifts), typeof(LiftsView) }),
        ("altar", new[] { typeof(Altar), typeof(AltarView) }),
        ("waterWell", new[] { typeof(WaterWell), typeof(NormalObjectView), typeof(BoxCollider2D) }),
        ("soilWell wall", new[] { typeof(AssetsPoint), typeof(NormalObjectView), typeof(BoxCollider2D) }),
        ("storeMan", new[] { typeof(StoreMan), typeof(NormalObjectView), typeof(BoxCollider2D) }),
        ("dramaHero", new[] { typeof(DramaHero), typeof(DramaHeroView), typeof(Rigidbody2D), typeof(CircleCollider2D) }),
        ("dramaDragon dramaIceDragon dramaWindDragon", new[] { typeof(Creature), typeof(CreatureView), typeof(Rigidbody2D), typeof(CircleCollider2D) }),
        ("footprint_grass footprint_snow footprint_rock smokeBomb", new[] { typeof(Minion), typeof(MinionView), typeof(CircleCollider2D) }),
        ("startPoint", new[] { typeof(Entity) }),
        ("fireTotem iceTotem lightningTotem", new[] { typeof(CreatureMinion), typeof(CreatureMinionView), typeof(CircleCollider2D) }),
        ("knightMonumentMinion", new[] { typeof(KnightMonumentMinion), typeof(MinionView), typeof(CircleCollider2D) }),
        ("windShieldMinion", new[] { typeof(ShieldMinion), typeof(ShieldView), typeof(CircleCollider2D) }),
        ("grass bush", new[] { typeof(Trap), typeof(TrapView), typeof(CircleCollider2D) }),
        ("rockStatue", new[] { typeof(RockStatue), typeof(RockStatueView), typeof(BoxCollider2D) }),
        ("transferTeleport", new[] { typeof(TransferTeleport), typeof(TransferTeleportView) }),
        ("darkBallElf", new[] { typeof(ElfFollow) }),
        ("bossFireDragon", new[] { typeof(BossFireDragon), typeof(BossView), typeof(Rigidbody2D), typeof(CircleCollider2D) }),
        ("bossIceDragon", new[] { typeof(BossIceDragon), typeof(BossView), typeof(Rigidbody2D), typeof(CircleCollider2D) }),
        ("bossWindDragon", new[] { typeof(BossWindDragon), typeof(BossView), typeof(Rigidbody2D), typeof(CircleCollider2D) }),
        ("blueDragonDefendMinion", new[] { typeof(ServantMinion), typeof(CreatureMinionView), typeof(CircleCollider2D) }),
        ("windBallMinion_Boss", new[] { typeof(Minion), typeof(MinionView), typeof(CircleCollider2D) }),
        ("fireDragon_rockMinion", new[] { typeof(FireRockMinion), typeof(MinionView), typeof(CircleCollider2D) }),
        // The dragons' ground effects: traps without a body of their own, only their listening area.
        ("fireDragon_flameMinion iceFrozenBombMinion_Boss windDragon_bladeMinion fireDragon_roar iceDragon_roar windDragon_roar",
            new[] { typeof(Trap), typeof(TrapView) }),
    };

    // Effects the data names (hit effects): plain objects placed in the world.
    const string effectKinds = "hit_normal hit_water";

    // Creatures whose view finds its animated model among the prefab's children (a boss's colour flicker works on it too).
    static readonly Type[] modelViews = { typeof(JellyfishView), typeof(BossView) };

    // Trigger radii of the prefabs' listening areas ("Entity.field"; the lift takes the whole party, a door opens as one
    // comes near, the altar's second area holds the one who channels it).
    static readonly Dictionary<string, float> triggerRadius = new Dictionary<string, float> {
        { "Lifts.coll", 2.5f }, { "Altar.coll", 1f }, { "Altar.coll2", 1.5f }, { "Door.coll", 1.5f },
        { "WaterWell.coll", 1.5f }
    };

    // The Database's entity list and the prefabs it hands to the in-game code.
    static void setupPlayPrefabs(Database db)
    {
        List<EntityData> list = new List<EntityData>();
        foreach (var (kinds, types) in entityKinds) {
            foreach (string kind in kinds.Split(' ')) {
                list.Add(new EntityData { kindID = kind, prefab = entityPrefab(kind, types) });
            }
        }
        foreach (string kind in effectKinds.Split(' ')) {
            list.Add(new EntityData { kindID = kind, prefab = Engine.NewPrefab(kind) });
        }
        db.entityDataContainer.prefabList = list;
        db.stuffIconPrefab = entityPrefab("stuffIcon", new[] { typeof(StuffItem), typeof(StuffItemView) });
        GameObject area = prefab("attackArea", typeof(AttackArea));
        area.AddComponent<CircleCollider2D>().isTrigger = true;
        // A kinematic body, so that the melee area's trigger meets the boxes and other solid objects it hits.
        area.AddComponent<Rigidbody2D>().isKinematic = true;
        db.attackArea = area.GetComponent<AttackArea>();
        db.damageText = textPrefab("damageText");
        db.awardText = textPrefab("awardText");
        db.heroEffect = Engine.NewPrefab("heroEffect");
        child(db.heroEffect, "IceFreeze");
        fill(child(db.heroEffect, "headHint").AddComponent<HeadHintControl>(), 0);
        fill(child(db.heroEffect, "speedBlur").AddComponent<MyBlurEffect>(), 0);
        fill(child(db.heroEffect, "bigBlur").AddComponent<MyBlurEffect>(), 0);
        db.heroEffect.GetComponentInChildren<MyBlurEffect>(true).isAddSpeedBlurMode = true;
    }

    static GameObject entityPrefab(string kind, Type[] types)
    {
        GameObject go = prefab(kind, new[] { typeof(NetworkIdentity) }.Concat(types).ToArray());
        foreach (ColliderListener coll in go.GetComponentsInChildren<ColliderListener>(true)) {
            CircleCollider2D area = coll.gameObject.AddComponent<CircleCollider2D>();
            area.isTrigger = true;
            area.radius = triggerRadius.TryGetValue(types[0].Name + "." + coll.name, out float r) ? r : area.radius;
            coll.name = coll.name == "coll" ? "Coll" : coll.name;
        }
        if ((go.GetComponent<Bullet>() || go.GetComponent<Trap>()) && go.GetComponent<Collider2D>()) {
            // A bullet passes through what it hits, a bush or trap is walked into: the collider only reports the touch.
            go.GetComponent<Collider2D>().isTrigger = true;
        }
        Minion minion = go.GetComponent<Minion>();
        if (minion) {
            // Summons, footprints and smoke leave the level when they die or their time is up.
            minion.destroyWhenDead = true;
        }
        Door door = go.GetComponent<Door>();
        if (door) {
            door.block.AddComponent<BoxCollider2D>();
            door.buffName = "route_key";
        }
        if (types.Intersect(modelViews).Any()) {
            GameObject model = Scenes.model(child(go, "model"));
            foreach (BossColorVarity color in go.GetComponentsInChildren<BossColorVarity>(true)) {
                color.caa = model.GetComponent<CharacterAnimAdapter>();
            }
        }
        TeleportBackShop shop = go.GetComponent<TeleportBackShop>();
        if (shop && Enum.TryParse(kind.Substring("teleport_".Length), out LevelElement element)) {
            shop.levelElement = element;
        }
        return go;
    }

    static DamageText textPrefab(string name)
    {
        GameObject go = Engine.NewPrefab(name);
        child(go, "text").AddComponent<TextMesh>();
        return go.AddComponent<DamageText>();
    }

    // A hero model: the animator and one sprite per direction (down, right, up).
    static GameObject heroModel(string name)
    {
        return model(Engine.NewPrefab(name));
    }

    static GameObject model(GameObject go)
    {
        go.AddComponent<Animator>();
        go.AddComponent<CharacterAnimAdapter>().sprites = new[] { "down", "right", "up" }.Select(d => child(go, d).AddComponent<SpriteRenderer>()).ToArray();
        return go;
    }

    public static void buildPlay()
    {
        GameObject game = new GameObject("MyGame");
        game.AddComponent<NetworkIdentity>();
        game.AddComponent<MyGameBehaviour>();
        foreach (Type t in gameModules) {
            game.AddComponent(t);
        }

        GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        cam.AddComponent<CamController>();
        cam.AddComponent<CameraFollow>();

        // MyWorld holds the entities; Wall draws (and blocks with) the wall tiles, Ground the floor's edges over the lava.
        List<GameObject> roots = new List<GameObject> { game, cam, new GameObject("MyWorld") };
        foreach (var (name, reference) in new[] { ("Wall", Map.WALL), ("Ground", Map.ICE | Map.GRASS | Map.ROCK | Map.WOOD | Map.TILE) }) {
            WallTile tile = new GameObject(name).AddComponent<WallTile>();
            tile.referenceIndex = reference;
            tile.wallTex = new[] { new Texture2D(72, 68), new Texture2D(72, 68), new Texture2D(72, 68) };
            tile.wallPrefab = prefab(name + "View", typeof(WallView)).GetComponent<WallView>();
            if (reference == Map.WALL) {
                // A wall piece blocks: a solid tile-sized box on the Wall layer.
                tile.wallPrefab.gameObject.AddComponent<BoxCollider2D>();
                tile.wallPrefab.gameObject.layer = LayerMask.NameToLayer("Wall");
            }
            roots.Add(tile.gameObject);
        }
        LavaPlane top = meshPlane<LavaPlane>(null, "LavaTop", Map.LAVA);
        top.isTop = true;
        game.GetComponent<MapModule>().lavaTop = top;
        roots.Add(top.gameObject);
        GameObject floor = new GameObject("FloorLayer");
        roots.Add(floor);
        foreach (var (name, reference) in new[] { ("Lava", Map.LAVA), ("Ice", Map.ICE), ("Grass", Map.GRASS), ("Rock", Map.ROCK), ("Wood", Map.WOOD), ("Tile", Map.TILE) }) {
            if (reference == Map.LAVA) {
                meshPlane<LavaPlane>(floor, name, reference);
            } else {
                meshPlane<FloorPlane>(floor, name, reference);
            }
        }
        foreach (GameObject root in roots) {
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true)) {
                fill(mb, 0);
            }
        }
    }

    static T meshPlane<T>(GameObject parent, string name, int reference) where T : FloorPlane
    {
        GameObject go = parent ? child(parent, name) : new GameObject(name);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        T plane = go.AddComponent<T>();
        plane.referenceIndex = (byte)reference;
        plane.texture = new Texture2D(80, 80);
        return plane;
    }
}
