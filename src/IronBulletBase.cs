using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Iron 캐릭터가 던지는 탄을 관리하는 코드. 이 코드가 붙어 있는 탄은 기본적으로 AttackMulti 스크립트에서 설정되는 대로 데미지를 가한다.
//장판을 만드는 특수 탄은 이 스크립트를 상속받아 만드는 것을 권장.
public class IronBulletBase : MonoBehaviour
{
    /// <summary>
    /// One queue per bullet index; a bullet always returns to the queue of its own index.
    /// </summary>
    protected static Dictionary<int, Queue<IronBulletBase>> bulletPool = new Dictionary<int, Queue<IronBulletBase>>();                  //bulletIndex 별로 딕셔너리에 담아 관리한다.
    /// <summary>
    /// When a queue is empty, this many bullets are created at once before one is handed out.
    /// </summary>
    protected static int poolingCount = 20;                     //한번 풀링 시 필요한 탄이 없으면 만드는 개수
    private new Transform transform;

    protected int bulletIndex;                                  //ResourceManager의 bulletPrefabs내의 인덱스와 동일
    private float moveSpeed = 1.0f;                             //탄이 이동하는 속도
    private float rotaionSpeed = 5.0f;                          //탄이 회전하는 속도

    protected float etcRate = 1.0f;

    private new Rigidbody2D rigid;                              //탄의 물리 제어
    private Animator anim;                                      //탄의 폭발 시 애니메이션
    private AttackMulti attackMulti;                            //AttackMulti 스크립트를 참조해 탄의 파괴력 등을 조절
    private Collider2D bulletCollider;                          //탄에 부딪히는 것들을 감지
    private SpriteRenderer sr;                                  //폭발 시 equipPrefab을 굳이 수정하지 않기 위해 원래 스프라이트를 저장 후 다시 지정
    private Sprite firstSprite;                                 //탄의 초기 스프라이트를 저장하는 변수. 탄이 풀에서 꺼내어질 때마다 초기 스프라이트로 변경한다.

    private bool IsExplosion;                                   //탄이 폭발했는지 여부

    private const string wallTag = "wall";                      //탄이 부딪혔을 때 폭발할 것인지 확인하기 위한 태그
    private const string explosionKey0 = "Explosion0";          //탄 폭발 애니메이션을 재생하기 위한 키
    private const string explosionKey1 = "Explosion1";          //탄 폭발 애니메이션을 재생하기 위한 키
    [SerializeField] private int explosionIndex;                //폭발 애니메이션 인덱스

    /// <summary>
    /// explosionIndex must be 0 to 2 or the lookup in TriggerEffect throws.
    /// </summary>
    private string[] expolsionKeys = new string[3] { "Explosion0", "Explosion1", "Explosion2" };

    #region MonoBehavour

    void Awake()
    {
        bulletCollider = GetComponent<Collider2D>();
        transform = GetComponent<Transform>();
        rigid = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        attackMulti = GetComponent<AttackMulti>();
        sr = GetComponent<SpriteRenderer>();
        firstSprite = sr.sprite;
        // Bullets outlive scene loads so pooled instances stay valid; OnLevelWasLoaded returns
        // them to the pool.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Only objects tagged "wall" set off the explosion; other triggers are ignored.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag(wallTag))
        {
            TriggerEffect();
        }
    }
    #endregion

    /// <summary>
    /// 탄이 벽을 치면 폭발 애니메이션을 실행한다.
    /// </summary>
    protected virtual void TriggerEffect()
    {
        IsExplosion = true;
        anim.enabled = true;
        // The explosion animation is expected to call DestroyBullet when it ends, returning the
        // bullet to the pool.
        anim.Play(expolsionKeys[explosionIndex]);
        rigid.freezeRotation = true;
        transform.rotation = Quaternion.identity;
        // Random horizontal flip, 1 or -1, since Random.Range with ints excludes the upper bound.
        transform.localScale = new Vector3(Random.Range(0, 2) == 0 ? 1 : -1, 1, 1);        //탄 뒤집기
        rigid.gravityScale = 0;
        rigid.velocity = Vector2.zero;
    }

    /// <summary>
    /// 탄을 발사하는 함수
    /// </summary>
    /// <param name="startPos">탄이 발사되는 지점</param>
    /// <param name="dir">탄이 날아가는 방향(+면 오른쪽, -면 왼쪽)</param>
    /// <param name="speed">탄의 속도</param>
    /// <param name="etcRate">탄의 부가 효과 배율</param>
    public void InitBulletAndShoot(Vector3 startPos, float dir,  float speed = 1, float etcRate = 1.0f)
    {
        this.etcRate = etcRate;
        // A positive dir gives a vector pointing left, so the force below uses -vDir, pushing
        // right.
        Vector3 vDir = -Vector3.right * dir;
        transform.position = startPos;
        transform.right = vDir;
        moveSpeed = speed;
        // Impulse adds to the current velocity, so leftover velocity from the last use is cleared
        // first.
        rigid.velocity = Vector2.zero;
        rigid.AddForce(-vDir * speed, ForceMode2D.Impulse);
    }

    public AttackMulti GetAttackMulti()
    {
        return attackMulti;
    }

    /// <summary>
    /// Undoes what TriggerEffect changed, so a reused bullet flies again with gravity 1.8.
    /// </summary>
    protected void ResetBullet()
    {
        sr.sprite = firstSprite;
        anim.enabled = false;
        bulletCollider.enabled = true;
        IsExplosion = false;
        rigid.freezeRotation = false;
        rigid.gravityScale = 1.8f;
        transform.localScale = Vector3.one;
    }


    void Update()
    {
        if (!IsExplosion)
        {
            //탄의 방향을 회전
            transform.right = Vector3.Lerp(transform.right, Vector3.up, Time.deltaTime * rotaionSpeed);
        }


    }

    void DestroyBullet()
    {
        PushBullet();
    }


    /// <summary>
    /// 풀에서 총알을 꺼낸다
    /// </summary>
    public static IronBulletBase PopBullet(int bulletIndex)
    {
        if (!bulletPool.ContainsKey(bulletIndex))
        {
            bulletPool.Add(bulletIndex, new Queue<IronBulletBase>());
        }


        // Refills only when the queue is empty.
        if (bulletPool[bulletIndex].Count < 1)
        {
            for (int i = 0; i < poolingCount; i++)
            {
                IronBulletBase bullet = CreateBullet(bulletIndex);
                bulletPool[bulletIndex].Enqueue(bullet);
                bullet.gameObject.SetActive(false);
            }
        }


        IronBulletBase targetBullet = bulletPool[bulletIndex].Dequeue();
        targetBullet.gameObject.SetActive(true);
        // Reset after SetActive so the components are active when their state is restored.
        targetBullet.ResetBullet();
        return targetBullet;
    }


    //총알 생성
    protected static IronBulletBase CreateBullet(int bulletIndex)
    {
        IronBulletBase bulletPref = ResourceManager.Instance.bulletPrefabs[bulletIndex];
        IronBulletBase bulletObj = Instantiate(bulletPref);
        bulletObj.bulletIndex = bulletIndex;
        return bulletObj;
    }

    /// <summary>
    /// 총알을 풀에 반환
    /// </summary>
    protected void PushBullet()
    {
        bulletPool[bulletIndex].Enqueue(this);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// On a scene load, every bullet, even one that was idle, is pushed again, which can queue it
    /// twice.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        PushBullet();
    }
}
