/*
 * Awake keeps the first instance; any later one destroys its own GameObject before loading, so the
 * packs load once per surviving manager. Load replaces fifteen arrays from Resources folders,
 * overwriting whatever the inspector set for them, while fragments and bulletPrefabs come only
 * from the scene. Other code indexes these arrays by position, as DataBox.Load does with
 * dailyRewardPack, so each folder's contents and order decide what each index shows.
 */
using UnityEngine;

/// <summary>
/// The sprite packs, each loaded from its folder under Resources in name order, and the prefabs the scene gives.
/// </summary>
public class ResourceManager : MonoBehaviour
{
    private static ResourceManager instance;
    public static ResourceManager Instance { get { return instance; } }

    public Sprite[] BackgroundImgs;
    public Sprite[] capePack;
    public Sprite[] dailyRewardPack;
    public Sprite[] glovePack;
    public Sprite[] maskPack;
    public Sprite[] packagepack;
    public Sprite[] reinforceSkillPack;
    public Sprite[] runePack;
    public Sprite[] skillPack;
    public Sprite[] whiteNumberSprites1;
    public Sprite[] whiteNumberSprites2;
    public Sprite[] whiteNumberSprites3;
    public Sprite[] redNumberSprites1;
    public Sprite[] redNumberSprites2;
    public Sprite[] redNumberSprites3;
    public Sprite[] fragments;
    public IronBulletBase[] bulletPrefabs;

    void Awake()
    {
        // Unity's bool check on instance is false once that object is destroyed, so a new manager
        // then takes over and reloads.
        if (instance)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        Load();
    }

    private void Load()
    {
        BackgroundImgs = Resources.LoadAll<Sprite>("Background");
        capePack = Resources.LoadAll<Sprite>("Cape");
        dailyRewardPack = Resources.LoadAll<Sprite>("DailyReward");
        glovePack = Resources.LoadAll<Sprite>("Glove");
        maskPack = Resources.LoadAll<Sprite>("Mask");
        packagepack = Resources.LoadAll<Sprite>("Package");
        reinforceSkillPack = Resources.LoadAll<Sprite>("ReinforceSkill");
        runePack = Resources.LoadAll<Sprite>("Rune");
        skillPack = Resources.LoadAll<Sprite>("Skill");
        whiteNumberSprites1 = Resources.LoadAll<Sprite>("Number/White1");
        whiteNumberSprites2 = Resources.LoadAll<Sprite>("Number/White2");
        whiteNumberSprites3 = Resources.LoadAll<Sprite>("Number/White3");
        redNumberSprites1 = Resources.LoadAll<Sprite>("Number/Red1");
        redNumberSprites2 = Resources.LoadAll<Sprite>("Number/Red2");
        redNumberSprites3 = Resources.LoadAll<Sprite>("Number/Red3");
    }
}
