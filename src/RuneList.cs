using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RuneList : MonoBehaviour, IPointerClickHandler
{
	public Transform transform;

	public Image selectImg;

	public Image iconImg;

	public Image slotImg;

	public GameObject used;

	public Text gradeText;

	//룬 데이터
	public DataObtainRune data;

	//게임오브젝트를 클릭했을 때는 OnPointerClick 메소드가 호출된다.
	//OnPointerClick 메서드는 IPointerClickHandler 인터페이스를 구현해야 호출
	public void OnPointerClick(PointerEventData eventData)
	{
		OnClickRuneList();
	}

	//선택
	public void OnClickRuneList()
	{
		// Selection is applied before the info window opens.
		RuneManager.Instance.SelectRuneList(this);

		//만들기모드 일때는 정보창으로 이동
		if (RuneManager.Instance.makeModeIndex == 0)
		{
			RuneManager.Instance.OnClickRuneInfo();
		}
	}

	void Awake()
	{
		transform = this.GetComponent<Transform>();
	}

	/// <summary>
	/// In mix mode or makeModeIndex 1, at most three entries can be selected. Once three are
	/// selected, a click can only deselect. Outside the maintenance modes, flag sets the state
	/// directly.
	/// </summary>
	public void Select(bool flag)
	{
		//정비 모드 일때
		if (RuneManager.Instance.isClearMode || RuneManager.Instance.isMixMode || RuneManager.Instance.isMakeMode)
		{
			//조합,강화 모드일때
			if (RuneManager.Instance.isMixMode || RuneManager.Instance.makeModeIndex == 1)
			{
				//선택된 갯수가 3보다 아래일때
				if (RuneManager.Instance.selectCountToMix < 3)
				{
					//선택된상태가 아니었으면
					if (selectImg.enabled == false)
					{
						// selectCountToMix is shared across all entries and changes only together
						// with selectImg here.
						RuneManager.Instance.selectCountToMix += 1;
						selectImg.enabled = true;
					}
					else //선택된 상태였으면
					{
						RuneManager.Instance.selectCountToMix -= 1;
						selectImg.enabled = false;
					}
				}
				else
				{
					//선택된 상태라면
					if (selectImg.enabled)
					{
						RuneManager.Instance.selectCountToMix -= 1;
						selectImg.enabled = false;
					}
				}
			}
			else if (RuneManager.Instance.makeModeIndex == 0)
			{
				selectImg.enabled = !selectImg.enabled;
			}
			else
			{
				//강화 모드일때는 상태만 변경
				selectImg.enabled = !selectImg.enabled;
			}
		}
		else //일반 상황일때
		{
			selectImg.enabled = flag;
		}
	}

	//강제로 선택정보만 바꾸기
	public void ForceSelect(bool flag)
	{
		// Does not update selectCountToMix.
		selectImg.enabled = flag;
	}

	//장착됬는지 출력
	public void UpdateUsed()
	{
		// An index of 0 or more marks the entry as equipped, and -1 hides the mark.
		used.SetActive(data.moutingIndex >= 0);
	}

	//룬 데이터
	public void Init(DataObtainRune data)
	{
		this.data = data;

		gradeText.text = data.GradeText();
		gradeText.color = data.GradeColor();

		iconImg.sprite = data.sprite;

		// Runs after data is assigned because it reads data.moutingIndex.
		UpdateUsed();
	}

	//선택되었는지 아닌지 검색용
	public bool IsSelected
	{
		// The image's enabled state is the only record of selection.
		get { return selectImg.enabled; }
	}
}
