/*
 * Takes hits from Attack components and turns them into damage, knockback, a damage number and a
 * hit sound. The trigger and both TriggerOn overloads hand each Attack to GetDamage. GetDamage
 * scales the damage by the death mark, rune effects and recently seen skills, passes it to
 * IDamaged.OnDamaged and shows the result through GenNumber. Recent skills live in skillDic as
 * countdowns: InsertSkillDic refreshes them on each hit, IeCheckSkill lowers every count once a
 * second, and CheckSkillDic reads a positive count as active. Awake caches the components that
 * OnEnable and GetDamage then use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ScottGarland;
using UnityEngine;

public class Damaged : MonoBehaviour
{
    protected Deathmark deathmark;
    protected IDamaged idam;
    protected Animator anim;
    protected Rigidbody2D rigid;
    protected AudioSource[] audioHits;
    protected GenNumber genNumber;
    private const string AnimReset = "reset";
    private const string RuneNameBigSkill = "대균열";
    private const string RuneNameNewContract = "새로운계약";
    private const string SkillNameDeathMark = "deathmark";
    private const string SkillNameBlackHoll = "블랙홀";
    private const string SkillNameTornado2 = "토네이도2";
    private const string SkillNameSummon = "summon";
    private const string SkillNameDaggerStorm = "daggerstorm";
    private const string SkillNameAdogen = "adogen";
    private const string SkillNameLaser = "laser";
    private const string SkillNameHellHound = "hellhound";
    private const string SkillNameSkyFall = "스카이폴";
    private const string SkillNameTornado = "토네이도";
    private const string SkillNamePoisionCloud = "poisoncloud";
    private const string SkillNamePoisionCloud2 = "poisoncloud2";
    private const string SkillNameRift = "rift";
    private const string SkillNameForBoxer = "복서공격";
    private const string AnimBlock = "block";
    /// <summary>
    /// True while the death mark child object is active; GetDamage uses the same test to decide
    /// whether the mark multiplier applies.
    /// </summary>
    public bool isDeathmark => deathmark.gameObject.activeInHierarchy;
    protected Coroutine checkCoroutine;
    /// <summary>
    /// Maps a skill name to its remaining countdown; entries are never removed, only lowered below
    /// zero or cleared on re-enable.
    /// </summary>
    protected Dictionary<string, int> skillDic = new Dictionary<string, int>();

    /// <summary>
    /// Each enable resets the animation, gives the body a small random spin, hides any leftover
    /// mark and restarts the countdown. A stored coroutine means the object was enabled before, so
    /// its recorded skills are cleared and the reused object starts with none active.
    /// </summary>
    protected void OnEnable() {
        anim.Play(AnimReset, 0, 0f);
        rigid.AddTorque(UnityEngine.Random.Range(-30, 30));
        deathmark.gameObject.SetActive(false);
        if (checkCoroutine != null) {
            StopCoroutine(checkCoroutine);
            skillDic.Clear();
        }
        checkCoroutine = StartCoroutine(IeCheckSkill());
    }

    /// <summary>
    /// Shows the mark only when rune slot 0 holds neither RuneNameBigSkill nor RuneNameNewContract
    /// and the skill at index 5 has level zero or more; in every other case the call does nothing.
    /// </summary>
    public void CreateDeathMark() {
        if (!RuneEffectManager.Instance.GetRuneName(0).Equals(RuneNameBigSkill) &&
            !RuneEffectManager.Instance.GetRuneName(0).Equals(RuneNameNewContract)) {
            if (DataSkill.GetAt(5).CurrentLevel >= 0) {
                deathmark.gameObject.SetActive(true);
            }
            return;
        }
    }

    protected virtual void Awake() {
        idam = GetComponent<IDamaged>();
        deathmark = GetComponentInChildren<Deathmark>();
        anim = GetComponent<Animator>();
        rigid = GetComponent<Rigidbody2D>();
        genNumber = GetComponentInChildren<GenNumber>();
        audioHits = GetComponentsInChildren<AudioSource>();
    }

    public virtual void OnTriggerEnter2D(Collider2D col) {
        TriggerOn(col);
    }

    public virtual void GetDamage(Attack a) {
        // Recording the skill first means this hit already counts as active in the CheckSkillDic
        // tests below.
        InsertSkillDic(a.skillname);
        BigInteger damage = a.damage;
        bool markOn = false;
        // An active mark multiplies damage by the death mark skill's CurrentDamage. The skills at
        // indexes 8 and 14 then get a further rune slot 0 factor, keyed by their name's hash.
        if (deathmark.gameObject.activeInHierarchy) {
            damage = BigInteger.MultiplyByFloat(damage, DataSkill.GetById(SkillNameDeathMark).CurrentDamage);
            if (a.skillname.Equals(DataSkill.GetAt(8).id)) {
                damage = BigInteger.MultiplyByFloat(damage, RuneEffectManager.Instance.GetRuneEff(0, a.skillname.GetHashCode()));
            }

            if (a.skillname.Equals(DataSkill.GetAt(14).id)) {
                string skillnamePoisioncloud = DataSkill.GetAt(14).id;
                damage = BigInteger.MultiplyByFloat(damage, RuneEffectManager.Instance.GetRuneEff(0, skillnamePoisioncloud.GetHashCode()));
            }

            // The mark is used up unless rune slot 3 names one of the listed skills and wins its
            // roll, or the hit comes from the skill at index 9 with ReinforceLevel above zero. A
            // rune effect minus one is the chance against a roll in [0, 1], so an effect of 1.3
            // keeps the mark about 30% of the time. markOn becomes true either way and selects the
            // third hit sound.
            if ((RuneEffectManager.Instance.GetRuneName(3).Equals(DataSkill.GetAt(8).id) ||
                RuneEffectManager.Instance.GetRuneName(3).Equals(DataSkill.GetAt(16).id) ||
                RuneEffectManager.Instance.GetRuneName(3).Equals(DataSkill.GetAt(6).id) ||
                RuneEffectManager.Instance.GetRuneName(3).Equals(DataSkill.GetAt(13).id) ||
                RuneEffectManager.Instance.GetRuneName(3).Equals(DataSkill.GetAt(12).id)) &&
                ( RuneEffectManager.Instance.GetRuneEff(3, a.skillname.GetHashCode()) - 1 > UnityEngine.Random.Range(0f, 1f))) {
            }
            else if (a.skillname.Equals(DataSkill.GetAt(9).id) && DataSkill.GetAt(9).ReinforceLevel > 0) {

            }
            else {
                deathmark.gameObject.SetActive(false);
            }
            markOn = true;
        }
        // With the skill at index 5 above level zero, rune slots 1 and 2 may roll to place a new
        // mark, using the same effect-minus-one chance. Each branch rolls on its own, so a failed
        // roll moves on to the next rune check, and at most one CreateDeathMark call happens here.
        if (DataSkill.GetAt(5).CurrentLevel > 0) {
            if ( RuneEffectManager.Instance.GetRuneName(1).Equals(DataSkill.GetAt(8).id) &&
            (RuneEffectManager.Instance.GetRuneEff(1, a.skillname.GetHashCode()) - 1 > UnityEngine.Random.Range(0f, 1f))) {
                CreateDeathMark();
            }
            else if (RuneEffectManager.Instance.GetRuneName(2).Equals(DataSkill.GetAt(13).id) &&
                (RuneEffectManager.Instance.GetRuneEff(2, a.skillname.GetHashCode()) - 1 > UnityEngine.Random.Range(0f, 1f))) {
                CreateDeathMark();
            }
            else if (RuneEffectManager.Instance.GetRuneName(1).Equals(DataSkill.GetAt(15).id) &&
                (RuneEffectManager.Instance.GetRuneEff(1, a.skillname.GetHashCode()) - 1 > UnityEngine.Random.Range(0f, 1f))) {
                CreateDeathMark();
            }
            else if (RuneEffectManager.Instance.GetRuneName(1).Equals(DataSkill.GetAt(12).id) && 
                (RuneEffectManager.Instance.GetRuneEff(1, a.skillname.GetHashCode()) - 1 > UnityEngine.Random.Range(0f, 1f))) {
                CreateDeathMark();
            }
        }

        // Only one of the black hole, rift and index 13 bonuses applies, checked in that order.
        // Under a recent black hole, each listed skill is multiplied by its own rune slot 2
        // effect. Tornado and poison cloud look up SkillNameTornado2 and SkillNamePoisionCloud2
        // instead.
        if (CheckSkillDic(SkillNameBlackHoll)) {
            if (a.skillname.Equals(SkillNameSummon)) {
                damage = BigInteger.MultiplyByFloat(damage, RuneEffectManager.Instance.GetRuneEff(2, a.skillname.GetHashCode()));
            }
            else if (a.skillname.Equals(SkillNameDaggerStorm)) {
                damage = BigInteger.MultiplyByFloat(damage, RuneEffectManager.Instance.GetRuneEff(2, a.skillname.GetHashCode()));
            }
            else if (a.skillname.Equals(SkillNameAdogen)) {
                damage = BigInteger.MultiplyByFloat(damage, RuneEffectManager.Instance.GetRuneEff(2, a.skillname.GetHashCode()));
            }
            else if (a.skillname.Equals(SkillNameLaser)) {
                damage = BigInteger.MultiplyByFloat(damage, RuneEffectManager.Instance.GetRuneEff(2, a.skillname.GetHashCode()));
            }
            else if (a.skillname.Equals(SkillNameHellHound)) {
                damage = BigInteger.MultiplyByFloat(damage, RuneEffectManager.Instance.GetRuneEff(2, a.skillname.GetHashCode()));
            }
            else if (a.skillname.Equals(SkillNameSkyFall)) {
                damage = BigInteger.MultiplyByFloat(damage, RuneEffectManager.Instance.GetRuneEff(2, a.skillname.GetHashCode()));
            }
            else if (a.skillname.Equals(SkillNameTornado)) {
                damage = BigInteger.MultiplyByFloat(damage, RuneEffectManager.Instance.GetRuneEff(2, SkillNameTornado2.GetHashCode()));
            }
            else if (a.skillname.Equals(SkillNamePoisionCloud)) {
                damage = BigInteger.MultiplyByFloat(damage, RuneEffectManager.Instance.GetRuneEff(2, SkillNamePoisionCloud2.GetHashCode()));
            }
        }
        else if (CheckSkillDic(SkillNameRift)) {
            // The rift factor starts at one, kept in thousandths because a BigInteger drops
            // fractions. Adding 2 to the string appends the character, so "laser" becomes "laser2".
            BigInteger result = new BigInteger(1000);
            if (a.skillname.Equals(SkillNameTornado)) {
                string name = a.skillname + 2;
                result = BigInteger.MultiplyByFloat(result, RuneEffectManager.Instance.GetRuneEff(2, name.GetHashCode()));
            }
            else if (a.skillname.Equals(SkillNameLaser)) {
                string name = a.skillname + 2;
                result = BigInteger.MultiplyByFloat(result, RuneEffectManager.Instance.GetRuneEff(2, name.GetHashCode()));
            }
            else if (a.skillname.Equals(SkillNameSkyFall)) {
                string name = a.skillname + 2;
                result = BigInteger.MultiplyByFloat(result, RuneEffectManager.Instance.GetRuneEff(2, name.GetHashCode()));
            }
            else if (a.skillname.Equals(SkillNameAdogen)) {
                string name = a.skillname + 2;
                result = BigInteger.MultiplyByFloat(result, RuneEffectManager.Instance.GetRuneEff(2, name.GetHashCode()));
            }
            else if (a.skillname.Equals(SkillNameDaggerStorm)) {
                string name = a.skillname + 2;
                result = BigInteger.MultiplyByFloat(result, RuneEffectManager.Instance.GetRuneEff(2, name.GetHashCode()));
            }
            else if (a.skillname.Equals(SkillNameHellHound)) {
                string name = a.skillname + 2;
                result = BigInteger.MultiplyByFloat(result, RuneEffectManager.Instance.GetRuneEff(2, name.GetHashCode()));
            }
            // The big skill rune scales the factor only when a rift effect has already moved it
            // away from 1000, so skills outside the list get no bonus.
            if (result.CompareTo(new BigInteger(1000)) != 0 &&
                RuneEffectManager.Instance.GetRuneName(0).Equals(RuneNameBigSkill)) {
                result = BigInteger.MultiplyByFloat(result, RuneEffectManager.Instance.GetRuneEff(0, RuneNameBigSkill.GetHashCode()));
            }
            // Multiplying before dividing keeps precision, and the division truncates. For
            // example, an effect of 1.5 makes result 1500, and 200 damage becomes 200 × 1500 /
            // 1000 = 300.
            damage = BigInteger.Divide(BigInteger.Multiply(damage, result), new BigInteger(1000));
        }
        else if (CheckSkillDic(DataSkill.GetAt(13).id)) {
            damage = BigInteger.MultiplyByFloat(damage, RuneEffectManager.Instance.GetRuneEff(3, SkillNamePoisionCloud2.GetHashCode()));
        }

        // The boxer attack places the mark only after this hit's damage is set, so the mark
        // affects later hits, not this one.
        if (a.skillname.Equals(SkillNameForBoxer)) {
            CreateDeathMark();
        }

        if (gameObject.activeInHierarchy) {
            anim.Play(AnimBlock, 0, 0f);
        }

        // OnDamaged returns the amount passed to the number display; delete is true once hp is
        // zero or below.
        BigInteger totalDamage = idam.OnDamaged(damage);
        bool delete = idam.hp.CompareTo(BigInteger.zero) == 0 || idam.hp.CompareTo(BigInteger.zero) == -1;
        genNumber.gen(totalDamage, a.isCri, delete);
        rigid.AddTorque(UnityEngine.Random.Range(-30f, 30f));
        // Knockback has three cases. A zero velocity gets a random upward push, and isForce
        // applies the velocity scaled by 100. Otherwise x is negated and multiplied by the
        // character's localScale.x, so scale.x 1 with vel.x 2 gives a force x of -200.
        if (a.vel == UnityEngine.Vector2.zero) {
            rigid.AddForce(new UnityEngine.Vector2(UnityEngine.Random.Range(-300f, 300f), UnityEngine.Random.Range(300f, 600f)));
        }
        else if (a.isForce) {
            rigid.AddForce(a.vel * 100f);
        }
        else {
            rigid.AddForce(new UnityEngine.Vector2(
                -MainManager.Instance.charactor.transform.localScale.x * a.vel.x * 100f,
                (a.vel.y) * 100f));
        }


        // Sounds follow the order of the child AudioSources: index 2 for a hit on a marked target,
        // 1 for a critical and 0 otherwise.
        if (gameObject.activeInHierarchy) {
            if (markOn) {
                audioHits[2].Play();
            }
            else if (a.isCri) {
                audioHits[1].Play();
            }
            else {
                audioHits[0].Play();
            }
        }
    }

    public virtual void TriggerOn(Collider2D col) {
        // Colliders without an Attack are ignored.
        if (col.GetComponent<Attack>() != null) {
            Attack a = col.GetComponent<Attack>();
            GetDamage(a);
        }
    }
    public virtual void TriggerOn(Attack col) {
        if (col != null) {
            GetDamage(col);
        }
    }

    /// <summary>
    /// A skill counts as active only while its countdown is above zero; unknown names return false.
    /// </summary>
    public bool CheckSkillDic(string skillName) {
        if (!skillDic.ContainsKey(skillName)) {
            return false;
        }
        return (skillDic[skillName] > 0);
    }

    /// <summary>
    /// The count is set, not added, so repeated hits refresh the countdown instead of stacking it.
    /// The skill at index 13 gets 4 and every other skill gets 2. With one-second ticks, a count of
    /// 2 stays positive for one to two seconds, depending on where in the tick the hit lands.
    /// </summary>
    public void InsertSkillDic(string skillName) {
        if (!skillDic.ContainsKey(skillName)) {
            skillDic.Add(skillName, 0);
        }
        if (skillName.Equals(DataSkill.GetAt(13).id)) {
            skillDic[skillName] = 4;
        }
        else {
            skillDic[skillName] = 2;
        }
    }

    protected IEnumerator IeCheckSkill() {
        while (true) {
            yield return new WaitForSeconds(1f);
            // Copying the keys lets the loop write through the indexer without enumerating the
            // dictionary it is changing. Counts keep dropping below zero, and CheckSkillDic still
            // reads those as inactive.
            List<string> keys = new List<string>(skillDic.Keys);
            foreach (string key in keys.ToArray()) {
                skillDic[key] -= 1;
            }
        }
    }

}
