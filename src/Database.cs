/*
 * A scene component that owns every game data container and the text tables they parse, and
 * answers lookups by id or index. Awake keeps the object across scene loads and fills the static
 * instance through setupInstance. setup must run before lookups. It loads the global values table
 * and creates fresh skill, buff, store and entity-value containers. It then links every container
 * back to this object, runs each container's setup, adds a default scroll equip entry and sets up
 * the sound list. Lookups forward to the containers, and the string overloads reject empty ids.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

/// <summary>
/// 資料庫,要執行於editor preview模式,才會初始化
/// </summary>
[ExecuteInEditMode]
public class Database : MonoBehaviour
{
    /// <summary>
    /// Only setupInstance assigns _instance. Awake never stores this directly, so the name lookup
    /// decides which Database becomes the instance.
    /// </summary>
    private static Database _instance;
    public static Database instance { get { return _instance; } }
    public static readonly Type[] scriptTypeArr = new Type[] { typeof(DataInsTemp), typeof(EntityDataContainer), typeof(HeroDataContainer), typeof(SoundDataList) };

    // editor facility : 初始化dataContainer
    public DataInsTemp dataInsTemp;

    // 數據容器
    public EntityDataContainer entityDataContainer; //Entity的數據容器
    /// <summary>
    /// These four containers are replaced in setup. entityDataContainer, heroDataContainer and
    /// soundDataList are not, so they must be assigned before setup runs.
    /// </summary>
    [HideInInspector]
    public SkillDataContainer skillDataContainer;
    [HideInInspector]
    public BuffDataContainer buffDataContainer;
    [HideInInspector]
    public StoreGoodContainer storeGoodContainer;
    public HeroDataContainer heroDataContainer;
    public SoundDataList soundDataList;
    [HideInInspector]
    public EntityValueContainer entityValueContainer; // 數值表容器

    // table
    private List<DataContainer> containerList = new List<DataContainer>();
    public TextAsset versionData;
    public TextAsset databaseValue;
    public TextAsset[] stringTableTxt;
    public TextAsset mapLevelData;
    public TextAsset storeGoodData;
    public TextAsset itemDataTable;
    public TextAsset equipDataTable;
    public TextAsset skillDataTable;
    public TextAsset buffDataTable;
    public TextAsset entityValueTable;
    public TextAsset heroDataTable;

    // stuff
    public GameObject stuffIconPrefab;
    public AttackArea attackArea;
    public DamageText damageText;
    public DamageText awardText;
    public PopTextUI popText;
    public GameObject teleportEffect;
    public AudioClip joinSound;
    public AudioClip quitSound;
    public AudioClip allReadySound;
    public BigObstacle bigObstacle;

    public FontLang[] fontLangs;
    public UIAtlas iconAtlas;
    public GameObject heroEffect;

    public string defaultBulletID;
    public string defaultScrollID;
    public string defaultLavaBuffID;
    public string defaultAttctkSoul;
    public string defaultAltarShield;
    public string defaultWhiteShield;

    public string routeKey;
    public string routeKeyAnim;
    public string[] teleportName;
    public string lastTeleport;
    public string mainStoreName;
    public float  lavaBuffRate;
    public string heroKindID;
    public string wallKindID;

    public string[] footprintNames;
    public bool[] isFootprintArr;

    public int[] playerLevelExpMax;
    public int playerLevelExp;
    public int heroExpMax;
    public int heroExp;

    public string[] emotionName;
    public int[] emotionLevel;

    private Database()
    {
    }

    void Awake()
    {
        // Keeps the object, and the data it has loaded, alive across scene changes.
        DontDestroyOnLoad(this);

        setupInstance();
    }

    public static void setupInstance()
    {
        // Unity's null check also treats a destroyed instance as missing, so a destroyed Database
        // is looked up again.
        if (!_instance)
            _instance = MyUtility.findComponent<Database>("Database");
    }

    public void setup()
    {
        // Clearing first lets setup run again without registering containers twice.
        containerList.Clear();

        loadDatabaseValue();

        // Each call creates new ScriptableObject instances for these four containers, replacing
        // the previous ones.
        skillDataContainer = ScriptableObject.CreateInstance<SkillDataContainer>();
        buffDataContainer = ScriptableObject.CreateInstance<BuffDataContainer>();
        storeGoodContainer = ScriptableObject.CreateInstance<StoreGoodContainer>();
        entityValueContainer = ScriptableObject.CreateInstance<EntityValueContainer>();

        // Each container must be registered before the setup loop. Registration sets
        // container.database, which EntityValueContainer.setup reads.
        addDataContainer(entityDataContainer);
        addDataContainer(skillDataContainer);
        addDataContainer(buffDataContainer);
        addDataContainer(storeGoodContainer);
        addDataContainer(entityValueContainer);
        addDataContainer(heroDataContainer);

        // Containers are set up in registration order: entity, skill, buff, store, entity value,
        // hero.
        foreach (DataContainer container in containerList)
        {
            container.setup();
        }

        // The scroll entry is added only after entityDataContainer.setup has run. Its kind ID
        // comes from defaultScrollID.
        EquipData scroll = new EquipData();
        scroll.kindID = defaultScrollID;
        scroll.part = EquipPart.Scroll;
        entityDataContainer.addData(scroll);

        // soundDataList is not in containerList, so it is set up separately here.
        soundDataList.setup();
    }

    public void addDataContainer(DataContainer container)
    {
        container.database = this;
        containerList.Add(container);
    }

    /// <summary>
    /// Reads databaseValue into CustomValue entries, taking the first cell as the field name and
    /// the remaining cells as its values. The cells speed, 3, 4 give fieldName speed, valueStrArr
    /// [3, 4] and valueStr 3. A one-cell line sets only the field name. Does nothing when
    /// databaseValue is null.
    /// </summary>
    private void loadDatabaseValue()
    {
        if (databaseValue != null)
        {
            List<TableReader.Line> lineList = TableReader.read(databaseValue.text);
            List<CustomValue> dataList = new List<CustomValue>();
            for (int i = 0; i < lineList.Count; i++)
            {
                TableReader.Line line = lineList[i];
                CustomValue data = new CustomValue();
                data.fieldName = line.strArr[0];
                if (line.strArr.Length >= 2)
                {
                    data.valueStrArr = new string[line.strArr.Length - 1];
                    for (int j = 0; j < data.valueStrArr.Length; j++)
                    {
                        data.valueStrArr[j] = line.strArr[j + 1];
                    }
                    data.valueStr = data.valueStrArr[0];
                }
                dataList.Add(data);
            }
            CustomValue.setup(this, dataList.ToArray());
        }
    }

    public ushort getEntityIndex(string name)
    {
        EntityData entityData = getEntityData(name);
        return entityData.index;
    }

    /// <summary>
    /// An empty id is logged and returns null. An unknown id is also logged, and the null result is
    /// returned.
    /// </summary>
    public EntityData getEntityData(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            Debug.LogError("id是null");
            return null;
        }

        EntityData data = entityDataContainer.getData(id);
        if (data == null)
        {
            Debug.LogError(string.Format("找不到EntityData:{0}", id));
        }
        return data;
    }

    public EntityData getEntityData(ushort index)
    {
        return entityDataContainer.getData<EntityData>(index);
    }

    /// <summary>
    /// Unlike the non-generic overload, this one writes no log after the container lookup.
    /// </summary>
    public T getEntityData<T>(string id) where T : EntityData
    {
        if (string.IsNullOrEmpty(id))
        {
            Debug.LogError("id是null");
            return null;
        }

        T data = entityDataContainer.getData<T>(id);
        return data;
    }

    public T getEntityData<T>(ushort index) where T : EntityData
    {
        return entityDataContainer.getData<T>(index);
    }

    public GameObject getEntityPrefab(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            Debug.LogError("id是null");
            return null;
        }

        GameObject prefab = entityDataContainer.getPrefab(id);
        if (prefab == null)
        {
            Debug.LogError(string.Format("找不到Prefab:{0}", id));
        }
        return prefab;
    }

    /// <summary>
    /// An empty id returns null without logging, and level defaults to 0.
    /// </summary>
    public SkillData getSkillData(string id, byte level = 0)
    {
        if (string.IsNullOrEmpty(id))
            return null;

        SkillData data = skillDataContainer.getSkillData(id, level);
        return data;
    }

    public SkillData getSkillData(ushort index)
    {
        return skillDataContainer.getSkillData(index);
    }

    public BuffData getBuffData(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            Debug.LogError("id是null");
            return null;
        }

        BuffData data = buffDataContainer.getBuffData(id);
        if (data == null)
        {
            Debug.LogError(string.Format("找不到BuffData:{0}", id));
        }
        return data;
    }
    public BuffData getBuffData(ushort index)
    {
        return buffDataContainer.getBuffData(index);
    }

    /// <summary>
    /// Builds a new Sprite from an icon atlas region on each call. The atlas rect is counted from
    /// the top, but Unity textures are counted from the bottom, so y is flipped: in a 512-high
    /// atlas, y 10 with height 32 becomes 470. The pivot is bottom-centre, at 24 pixels per unit.
    /// Returns null when no atlas is assigned.
    /// </summary>
    public Sprite getSprite(string spriteName)
    {
        if (iconAtlas != null)
        {
            UIAtlas.Sprite sprite = iconAtlas.GetSprite(spriteName);
            Rect rec = sprite.outer;

            Texture2D atlas = (Texture2D)iconAtlas.texture;
            rec.y = atlas.height - rec.y - rec.height;

            Sprite result = Sprite.Create(atlas, rec, new Vector2(0.5f,0f), 24f);
            result.name = spriteName;
            return result;
        }
        return null;
    }

    /// <summary>
    /// Copies the same flipped atlas region into a new Texture2D on each call. GetPixels needs the
    /// atlas texture to be readable.
    /// </summary>
    public Texture getTexture(string spriteName)
    {
        if (iconAtlas != null)
        {
            UIAtlas.Sprite sprite = iconAtlas.GetSprite(spriteName);

            Texture2D atlas = (Texture2D)iconAtlas.texture;
            Rect rec = sprite.outer;
            rec.y = atlas.height - rec.y - rec.height;

            Texture2D result = new Texture2D((int)rec.width,(int)rec.height);
            Color[] pixs = atlas.GetPixels((int)rec.x, (int)rec.y, (int)rec.width, (int)rec.height);
            result.SetPixels(pixs);
            result.Apply();

            return result;
        }
        return null;
    }

    /// <summary>
    /// Picks the icon source by good type: EquipData for equip goods, the level-0 SkillData image
    /// for scroll goods, and ItemData for food and none goods. When the entity is of another type,
    /// the as cast yields null. Any other good type returns null.
    /// </summary>
    public string getGoodSpriteName(StoreGood good)
    {
        if (good.goodType == StoreGoodType.equip)
        {
            EquipData equip = getEntityData(good.id) as EquipData;
            if (equip != null)
            {
                return equip.iconName;
            }
            else
            {
                return null;
            }
        }
        else if (good.goodType == StoreGoodType.scroll)
        {
            SkillData skill = getSkillData(good.id);
            if (skill != null)
            {
                return skill.imageName;
            }
            else
            {
                return null;
            }
        }
        else if (good.goodType == StoreGoodType.food || good.goodType == StoreGoodType.none)
        {
            ItemData item = getEntityData(good.id) as ItemData;
            if (item != null)
            {
                return item.iconName;
            }
            return null;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Calls setLang(0) on each FontLang when this object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        foreach (FontLang font in fontLangs)
        {
            font.setLang(0);
        }
    }
}

namespace Assets.Script.Data
{
    class DatabaseObj
    {
    }
}
