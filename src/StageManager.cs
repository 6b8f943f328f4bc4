/*
 * Runs the stage-picker screen for the current map. Setting rebuilds one swiper entry per stage,
 * jumps to the current stage, and wires the Go and jump-to-frontier buttons. Selecting an entry
 * past the map's unlocked stage disables Go, and Update keeps Go hidden while the list moves.
 * Pressing Go stores the centered index as the map's current stage before the story starts.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class StageManager : SwiperManagerBase
{
    [SerializeField] private Button btnGo;
    [SerializeField] private Button btnGoLastLevel;
    [SerializeField] private Text btnGoText;
    [SerializeField] private Text title;
    [SerializeField] private Image background;

    public static StageManager Instance
    {
        get { return instance; }
    }

    static StageManager instance;

    private void Awake()
    {
        // The first instance becomes Instance; later ones leave it unchanged.
        if (instance == null)
        {
            instance = this;
            rootCanvas = GetComponentInParent<Canvas>();
        }
    }

    public void Setting()
    {
        if (swiperList != null)
        {
            // Entries are destroyed back to front before the list is cleared and rebuilt for the
            // current map.
            for (int i = swiperList.Count - 1; i >= 0; i--)
            {
                Destroy(swiperList[i].gameObject);
            }
        }
        swiperList.Clear();

        Init(DataMap.CurrentMap.stages.Count);
        Go(DataMap.CurrentMap.CurrentStageIndex);

        btnGo.onClick.RemoveAllListeners();
        btnGo.onClick.AddListener(new UnityAction(() =>
        {
            //레벨을 고른후 다시되돌아왔을때 행동
            DataMap.CurrentMap.CurrentStageIndex = currentIndex;

            // The stage picked in the swiper has just been stored as the current stage, which the
            // started game reads.
            GameManager.Instance.StartStory();
        }));

        btnGoLastLevel.onClick.RemoveAllListeners();
        btnGoLastLevel.onClick.AddListener(new UnityAction(() =>
        {
            Go(DataMap.CurrentMap.ChallengeableStage.index);
        }));

        background.color = DataMap.CurrentMap.color;
        title.text = DataMap.CurrentMap.name;
    }


    protected override void Update()
    {
        base.Update();

        // Go is hidden while the list is moving, and for a stage that cannot be started yet.
        if (IsMove)
        {
            btnGo.gameObject.SetActive(false);
        }
        else
        {
            // Visibility follows the interactable flag set in Select.
            btnGo.gameObject.SetActive(btnGo.interactable);
        }
    }


    protected override void Select(SwiperListBase one)
    {
        if (one.index > DataMap.CurrentMap.ChallengeableStage.index)
        {
            btnGo.interactable = false;
            btnGo.gameObject.SetActive(false);
        }
        else
        {
            btnGo.interactable = true;
            btnGo.gameObject.SetActive(true);
        }
    }

    protected override void SwiperListInit(SwiperListBase one, int index)
    {
        one.Init(index);

        // Each entry shows its stage index as its label.
        one.GetComponent<Text>().text = index + string.Empty;
    }
}
