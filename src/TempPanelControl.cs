/*
 * Slides a panel and a menu in with tweens when enabled, slides them out and deactivates the panel
 * from the back button, and flips between pages with horizontal swipes. Page indices wrap around
 * both ends of m_listPages, and widths are in canvas reference units.
 */
using UnityEngine;
using UnityEngine.UI;

public class TempPanelControl : MonoBehaviour
{
	public Button m_btnBack;
	public TweenPosition m_twPos;
	public TweenPosition m_menuTwnPos;
	public TweenPosition[] m_listPages;

	private int pageCount = 0;
	private bool clickDown = false;
	private Vector3 clickPos = Vector3.zero;
	private Vector3 movDir = Vector3.zero;
	private int index = 0;

	private void Start()
	{
		if (GetComponentInParent<CanvasScaler>())
		{
			// The start point is one canvas width plus 2 to the left, the width being screen
			// aspect times reference height; 1920x1080 with reference height 1080 gives -1922.
			m_twPos.from.x = -(Screen.width*1.0f/Screen.height) * GetComponentInParent<CanvasScaler>().referenceResolution.y - 2;
		}

		m_btnBack.onClick.AddListener(ClosePanel);
		pageCount = m_listPages.Length;
	}

	private void OnEnable()
	{
		index = 0;
		m_twPos.PlayForward();
		// Setting from.y and to.y to the current y keeps the menu tween from moving it vertically.
		m_menuTwnPos.from.y = m_menuTwnPos.transform.localPosition.y;
		m_menuTwnPos.to.y = m_menuTwnPos.transform.localPosition.y;
		m_menuTwnPos.PlayForward();

		foreach (var page in m_listPages)
		{
			Vector3 pos = page.transform.localPosition;
			pos.x = 0;
			page.transform.localPosition = pos;
		}
	}

	private void ClosePanel()
	{
		foreach (var page in m_listPages)
		{
			Vector3 pos = page.transform.localPosition;
			pos.y = 0;
			page.transform.localPosition = pos;
		}
		m_menuTwnPos.PlayReverse();
		m_twPos.PlayReverse();
		// Called by name after 0.5 s so the reverse tweens can finish first; renaming
		// vanishThisPanel breaks this call.
		Invoke("vanishThisPanel",0.5f);
	}

	private void vanishThisPanel()
	{
		gameObject.SetActive(false);
	}

	private void Update()
	{
		if (pageCount > 0)
		{
			ChangePage();
		}
	}

	private void ChangePage()
	{
		// Needs a CanvasScaler above this object, and is recomputed every frame.
		float screenWidth = (Screen.width*1.0f/Screen.height) * GetComponentInParent<CanvasScaler>().referenceResolution.y +2;
		Debug.Log(screenWidth);

		// A swipe begins on the first moving single touch and ends once every finger lifts; its
		// end point is read from Input.mousePosition.
		if (!clickDown && Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Moved)
			{
				clickDown = true;

				clickPos = Input.GetTouch(0).position;
			}
		}

		if (clickDown && Input.touchCount < 1)
		{
			clickDown = false;
			movDir = Input.mousePosition - clickPos;
			if (Mathf.Abs(movDir.x) > Mathf.Abs(movDir.y))
			{
				// A mostly horizontal swipe over 30 pixels to the right slides the current page
				// off to the right and brings the previous one in from the left, wrapping from 0
				// to the last page.
				if (movDir.x > 30)
				{
					m_listPages[index].from.x =0;
					m_listPages[index].to.x = screenWidth;
					m_listPages[index].ResetToBeginning();
					m_listPages[index].PlayForward();

					if (--index < 0)
					{
						index = pageCount - 1;
					}

					m_listPages[index].from.x = -screenWidth;
					m_listPages[index].to.x = 0;
					m_listPages[index].ResetToBeginning();
					m_listPages[index].PlayForward();
				}
				else if (movDir.x < -30)
				{
					// A leftward swipe is the mirror case: the next page enters from the right,
					// wrapping from the last page to 0.
					m_listPages[index].from.x = 0;
					m_listPages[index].to.x = -screenWidth;
					m_listPages[index].ResetToBeginning();
					m_listPages[index].PlayForward();

					if (++index > pageCount -1)
					{
						index = 0;
					}

					m_listPages[index].from.x = screenWidth;
					m_listPages[index].to.x = 0;
					m_listPages[index].ResetToBeginning();
					m_listPages[index].PlayForward();
				}
			}
		}
	}
}
