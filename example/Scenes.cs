using System;
using GameServer;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: what each scene would hold, built with Host, as the engine would build it from
/// the scene files, which are not here.
/// </summary>
public static class Scenes
{
    /// <summary>Starts a server stand-in on a free loopback port and points the game at it.</summary>
    public static GameServerStandIn StartServer()
    {
        GameServerStandIn server = GameServerStandIn.Start();
        Const.URL_BASE = server.Url;
        return server;
    }

    /// <summary>The first scene: one object with the managers that live all game long.</summary>
    public static GameManager First()
    {
        GameManager gm = Host.Create<GameManager>("Game", null, g =>
        {
            g.alertCanvas.gameObject.AddComponent<AudioSource>();
            g.alertCanvas.gameObject.SetActive(false);
            g.purchaseLoadingPanelObj.SetActive(false);
        });
        GameObject go = gm.gameObject;
        Host.Add<NetworkingManager>(go, n => { n.errorAlert.SetActive(false); n.loadingAlert.SetActive(false); });
        Host.Add<LocalizeManager>(go);
        Host.Add<ResourceManager>(go, r => r.bulletPrefabs = new IronBulletBase[] { BulletPrefab(go.transform) });
        Host.Add<QuestDataManager>(go);
        Host.Add<RuneEffectManager>(go);
        Host.Add<PlayTypeQuestDataManager>(go);
        Host.Add<ObtainMaskManager>(go, o => o.resultPanel.SetActive(false));
        Host.Add<GloveManager>(go);
        Host.Add<UnityAdsController>(go);
        Host.Add<IAPManager>(go);
        Host.Add<FbManager>(go);
        Host.Add<GooglePlayManager>(go);
        Host.OnScene("Story", () => Play<TimeattackManager>());
        Host.OnScene("Challenge", () => Play<MainChallengeManager>());
        Host.OnScene("MigrationLoad", () => First());
        return gm;
    }

    /// <summary>A play scene: camera, character, block pools and the play manager with its clear and fail screens.</summary>
    public static T Play<T>() where T : IngameManagerBase
    {
        MainManager main = Host.Create<MainManager>("Main", null, m =>
        {
            m.mainCamera.gameObject.SetActive(true);
            foreach (Animator part in m.posionCloudPrefab.Clouds)
            {
                part.gameObject.SetActive(false);
                part.gameObject.AddComponent<Collider2D>();
                part.gameObject.AddComponent<AttackMulti>();
                part.gameObject.AddComponent<CloudUnit>();
            }
        });
        new GameObject("wall") { tag = "wall" }.AddComponent<Collider2D>();
        main.gameObject.AddComponent<GenFragment>();
        ObjectPoolManager pools = Host.Create<ObjectPoolManager>("Pools", null, p =>
        {
            foreach (ObjectPool pool in p.blockPoolList)
                pool.prefab = BlockPrefab(pool.transform);
            var fragment = new GameObject("fragment");
            fragment.SetActive(false);
            fragment.AddComponent<SpriteRenderer>();
            fragment.AddComponent<Rigidbody2D>();
            p.fragmentPool.prefab = Host.Prefab(fragment.AddComponent<Fragment>());
        });
        return Host.Create<T>(typeof(T).Name, null, manager =>
        {
            foreach (Component screen in new Component[] { manager.clearCanvas, manager.failCanvas })
            {
                screen.gameObject.AddComponent<Animator>();
                screen.gameObject.AddComponent<Canvas>().enabled = false;
            }
            foreach (GameObject panel in new[] { manager.clearCanvas.storyReward, manager.clearCanvas.challengeBoxReward, manager.clearCanvas.challengeNoneReward })
                panel.SetActive(false);
            manager.gameObject.AddComponent<Animator>();
            foreach (Boss boss in manager.GetComponentsInChildren<Boss>(true))
                Breakable(boss);
        });
    }

    /// <summary>A block as its prefab holds it, tagged "box" for the black hole.</summary>
    static Block BlockPrefab(Transform parent)
    {
        var go = new GameObject("block") { tag = "box" };
        go.SetActive(false);
        go.transform.SetParent(parent);
        return Breakable(go.AddComponent<Block>());
    }

    /// <summary>Makes a block or boss a prefab holding its damage handling, mark, number and three hit sounds.</summary>
    static T Breakable<T>(T target) where T : Component
    {
        GameObject go = Host.Prefab(target).gameObject;
        go.AddComponent<Animator>();
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<Collider2D>();
        new GameObject("mark").AddComponent<Deathmark>().transform.SetParent(go.transform);
        GenNumber number = new GameObject("number").AddComponent<GenNumber>();
        number.transform.SetParent(go.transform);
        number.numberText = new GameObject("text").AddComponent<Text>();
        number.numberText.transform.SetParent(number.transform);
        for (int i = 0; i < 3; i++)
            new GameObject("hit" + i).AddComponent<AudioSource>().transform.SetParent(go.transform);
        go.AddComponent<Damaged>();
        return target;
    }

    /// <summary>The toxic bullet as its prefab holds it, kept with the first scene's managers.</summary>
    static IronBulletBase BulletPrefab(Transform parent)
    {
        var go = new GameObject("bullet");
        go.SetActive(false);
        go.transform.SetParent(parent);
        foreach (Type type in new[] { typeof(Collider2D), typeof(Rigidbody2D), typeof(Animator), typeof(SpriteRenderer), typeof(AttackMulti) })
            go.AddComponent(type);
        return Host.Prefab(go.AddComponent<ToxicBullet>());
    }

    /// <summary>An attack object of a skill, as a skill would make it.</summary>
    public static Attack MakeAttack(string skill, long power) { return MakeAttack<Attack>(skill, power); }

    public static T MakeAttack<T>(string skill, long power) where T : Attack
    {
        T attack = new GameObject("attack").AddComponent<T>();
        attack.skillname = skill;
        attack.power = power;
        attack.gameObject.AddComponent<Collider2D>();
        return attack;
    }
}
