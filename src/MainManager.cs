/*
 * Awake publishes the last awakened instance. Start sets the glove sprite from
 * DataObtainGlove.UsedGlove, falling back to DataGlove.NormalSprite when none is equipped, and
 * UpdateGlove must be called again after the equipped glove changes. Both switches default to on,
 * since an unset key reads as 1, and every change is written out with PlayerPrefs.Save.
 */
using UnityEngine;

/// <summary>
/// The play scene's manager: the camera, the character, the camera-shake and damage-number
/// switches (kept in PlayerPrefs), the equipped glove's look and the poison cloud a bullet starts.
/// </summary>
public class MainManager : MonoBehaviour
{
    private static MainManager instance;
    public static MainManager Instance { get { return instance; } }

    private const string ShakeKey = "SHAKE_CAMERA";
    private const string DamageNumberKey = "DAMAGE_NUMBER";

    public Camera mainCamera;
    public GameObject charactor;
    public SpriteRenderer gloveRenderer;
    public PosionCloud posionCloudPrefab;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        UpdateGlove();
    }

    public bool IsShakeCamera()
    {
        return PlayerPrefs.GetInt(ShakeKey, 1) == 1;
    }

    public void SetShakeCameraActive(bool active)
    {
        PlayerPrefs.SetInt(ShakeKey, active ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void ChangeShakeCameraActive()
    {
        SetShakeCameraActive(!IsShakeCamera());
    }

    public void InitShakeCameraSetting(ImageChangeByCondition comp)
    {
        comp.SetCondition(IsShakeCamera());
    }

    public bool IsDamageNumberOn
    {
        get { return PlayerPrefs.GetInt(DamageNumberKey, 1) == 1; }
    }

    public void ChangeDamageNumEffectActive()
    {
        PlayerPrefs.SetInt(DamageNumberKey, IsDamageNumberOn ? 0 : 1);
        PlayerPrefs.Save();
    }

    public void UpdateGlove()
    {
        DataObtainGlove glove = DataObtainGlove.UsedGlove();
        gloveRenderer.sprite = glove == null ? DataGlove.NormalSprite : glove.Data.sprite;
    }

    public void StartPosionCloudByBullet(float etcRate)
    {
        // Each call spawns a separate cloud placed where the character stands at that moment; 50
        // and poisoncloud2 are passed as they stand.
        PosionCloud cloud = Instantiate(posionCloudPrefab);
        cloud.transform.position = charactor.transform.position;
        cloud.StartPoisionCloud(50, "poisoncloud2", etcRate);
    }
}
