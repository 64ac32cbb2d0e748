/*
 * Passes pointer clicks on this object on to the assigned ShareUnlock's OnClick handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Evmerex.Share;

public class TestFacebookShare : MonoBehaviour, IPointerClickHandler
{
    public ShareUnlock shareUnlock;

	public void OnPointerClick(PointerEventData eventData)
	{
        shareUnlock.OnClick();
	}
}
