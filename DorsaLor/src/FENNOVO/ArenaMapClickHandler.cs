/*
 * Converts a pointer press on the minimap into a map position and passes it to whatever is
 * subscribed to OnMapClickAction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace FENNOVO
{
public class ArenaMapClickHandler : MonoBehaviour, IPointerDownHandler
{

    private RectTransform m_RTransform;

    public UnityAction<Vector2> OnMapClickAction;

    private void Awake()
    {
        m_RTransform = GetComponent<RectTransform>();
    }

    private void OnMapClick(Vector2 pos)
    {

        if (OnMapClickAction != null)
        {
            OnMapClickAction(pos);
        }
    }

    public void OnPointerDown(PointerEventData ped)
    {
        Vector2 pos;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
            GetComponent<RectTransform>(), ped.position, ped.pressEventCamera, out pos))
        {
            return;
        }

        // Moves the origin from the rect's pivot to a corner; for example, a pivot-relative x of
        // 30 on a 200-wide rect becomes 100 - 30 = 70.
        pos.x = m_RTransform.rect.width / 2f - pos.x;
        pos.y = m_RTransform.rect.height / 2f + pos.y;

        // Players friendly to Team1 get y negated and everyone else gets x negated, so the same
        // screen spot maps to different positions for each side.
        if (GUIManager.m_MyGameManager.IsMyFriend(GUIManager.m_MyGameManager.m_MyPlayer, BaseObject.MobTag.Team1))
        {
            pos.y *= -1f;
        }
        else
        {
            pos.x *= -1f;
        }

        OnMapClick(pos);

    }
}
}
